/*
 * Creates one ShopItemButton per item, tracks which one is selected, and charges purchases to the
 * shared CurrentMoney. Clicking a button deselects the previous one and attaches a purchase
 * handler to the new one. A successful purchase marks the item as bought and asks GameManager to
 * refresh the pallet. GetAvailableItemList gives the pallet the objects of purchased items, in
 * shop order.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Shop
{
    public class ShopList
    {
        private ShopItemButton currentButton;
        private List<ShopItemButton> shopItemButtons = new List<ShopItemButton>();

        private CurrentMoney currentMoney;

        public ShopList(CurrentMoney currentMoney)
        {
            this.currentMoney = currentMoney;
        }

        public void InitShopList(ShopItemButton buttonPrefab, GameObject container, List<ShopItem> shopItems)
        {
            foreach (var shopItem in shopItems)
            {
                var button = GameObject.Instantiate(buttonPrefab, container.transform);
                button.SetItem(shopItem);
                shopItemButtons.Add(button);
                // Added after SetItem, so the button's own TogglePurchase listener runs before
                // this one.
                button.OnClick.AddListener(() => { OnClick(button); });
            }

            // Hidden only after copying, so the copies keep the template's active state.
            buttonPrefab.gameObject.SetActive(false);
        }

        public void InitPreview()
        {
            foreach (var button in shopItemButtons)
            {
                button.InitPreview();
            }
        }

        public List<GameObject> GetAvailableItemList()
        {
            var list = new List<GameObject>();
            foreach (var button in shopItemButtons)
            {
                var item = button.GetItem();
                if (item.IsPurchased)
                {
                    list.Add(item.SkyObj);
                }
            }

            return list;
        }

        private void OnClick(ShopItemButton shopItemButton)
        {
            // Deselect removes every purchase listener, so only the newly selected button keeps a
            // handler. Clicking the same button again removes and re-adds its handler, leaving
            // exactly one.
            if (currentButton != null)
            {
                currentButton.Deselect();
                currentButton = null;
            }

            if (shopItemButton == null)
            {
                return;
            }

            currentButton = shopItemButton;

            currentButton.OnPurchase.AddListener(() => { OnPurchase(shopItemButton); });
        }

        private void OnPurchase(ShopItemButton shopItemButton)
        {
            var item = shopItemButton.GetItem();
            // When the balance is short, nothing changes and the purchase button stays visible.
            if (currentMoney.TryRemoveMoney(item.Price))
            {
                shopItemButton.SetPurchased();
                GameControl.GameManager.Instance.RefreshPallet();
            }
        }
    }
}
