/*
 * Holds the player's money balance. TryRemoveMoney deducts only when the whole amount is
 * available; otherwise it returns false and leaves the balance unchanged.
 */
namespace Shop
{
    public class CurrentMoney
    {
        public int Money { get; private set; }

        public void AddMoney(int money)
        {
            Money += money;
        }

        public bool TryRemoveMoney(int money)
        {
            if (Money < money)
            {
                return false;
            }

            Money -= money;
            return true;
        }
    }
}
