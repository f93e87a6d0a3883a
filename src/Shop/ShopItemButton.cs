/*
 * Represents one shop entry. It shows an item's name and price, and clicking it toggles a separate
 * purchase button. After purchase it hides the price and the purchase button and stops toggling.
 * SetItem must run first, because the other members read the item and object it stores.
 * InitPreview places a 3D copy of the item's object on the ground plane under the button. ShopList
 * attaches listeners to the purchase button, and Deselect clears them.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;


namespace Shop
{
    public class ShopItemButton : MonoBehaviour
    {
        [SerializeField] private Button clickable;
        [SerializeField] private TextMeshProUGUI itemName;
        [SerializeField] private TextMeshProUGUI itemPrice;
        [SerializeField] private GameObject skyObj;
        [SerializeField] private Button purchase;

        private ShopItem shopItem;

        public Button.ButtonClickedEvent OnClick => clickable.onClick;
        public Button.ButtonClickedEvent OnPurchase => purchase.onClick;

        public void SetItem(ShopItem item)
        {
            itemName.text = item.Name;
            itemPrice.text = item.Price.ToString();
            // Overwrites the serialized skyObj with the item's object, so InitPreview shows this
            // item.
            skyObj = item.SkyObj;
            shopItem = item;

            OnClick.AddListener(TogglePurchase);
            // An item already marked as purchased in the data shows as bought straight away.
            if (item.IsPurchased)
            {
                SetPurchased();
            }
        }

        public void InitPreview()
        {
            var groundPlane = new Plane(Vector3.up, Vector3.zero);
            // Uses the button's position as a screen point, the same way the pallet previews do.
            var ray = Camera.main.ScreenPointToRay(transform.position);

            if (groundPlane.Raycast(ray, out float distance))
            {
                var targetPoint = ray.GetPoint(distance);

                var preview = Instantiate(skyObj, targetPoint, Quaternion.identity);
                preview.transform.SetParent(transform);
            }
        }

        public void Deselect()
        {
            purchase.gameObject.SetActive(false);
            purchase.onClick.RemoveAllListeners();
        }

        public ShopItem GetItem()
        {
            return shopItem;
        }

        public void SetPurchased()
        {
            shopItem.IsPurchased = true;
            purchase.gameObject.SetActive(false);
            itemPrice.gameObject.SetActive(false);
            OnClick.RemoveListener(TogglePurchase);
        }

        private void TogglePurchase()
        {
            purchase.gameObject.SetActive(!purchase.gameObject.activeSelf);
        }
    }
}
