using Shop;
using TMPro;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// Shows the money and marks the point that the stardust flies to.
    /// </summary>
    public class MoneyDisplay : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI moneyText;
        [SerializeField] private Transform stardustTransform;

        private CurrentMoney currentMoney;

        public Transform StardustTransform => stardustTransform;

        public void InitMoneyDisplay(CurrentMoney currentMoney)
        {
            this.currentMoney = currentMoney;
        }

        private void Update()
        {
            if (currentMoney != null)
            {
                moneyText.text = currentMoney.Money.ToString();
            }
        }
    }
}
