/*
 * Controls the shop panel. Awake wires the toggle button that shows or hides the item page,
 * creates the ShopList on the shared CurrentMoney, and hooks up the grid-expand button. InitShopUI
 * builds the item buttons and the money display. Update creates the item previews a few frames
 * later, and only while the page is open, because they read the buttons' screen positions.
 * Expanding the grid costs a fixed 100.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UI;

namespace Shop
{
    public class ShopUI : MonoBehaviour
    {
        [SerializeField] private Button toggleShopButton;
        [SerializeField] private MoneyDisplay moneyDisplay;
        [SerializeField] private Button gridExpandButton;
        [SerializeField] private ShopItemButton shopItemButtonPrefab;
        [SerializeField] private GameObject shopListContainer;
        [SerializeField] private GameObject shopListPage;

        /// <summary>
        /// Frame countdown for the previews, where 0 means idle. InitShopUI sets it to 3, and
        /// Update counts down only on frames when the page is visible. The previews spawn on the
        /// third visible frame and are never created again.
        /// </summary>
        private int shopPreviewInitFlag = 0; 

        private List<ShopItem> shopItems = new List<ShopItem>();
        public readonly CurrentMoney CurrentMoney = new CurrentMoney();
        private ShopList shopList;

        private void Awake()
        {
            toggleShopButton.onClick.AddListener(() => { shopListPage.SetActive(!shopListPage.activeSelf); });
            shopList = new ShopList(CurrentMoney);
            shopListPage.SetActive(false);
            gridExpandButton.onClick.AddListener(OnExpandGrid);
        }

        public void InitShopUI(List<ShopItem> shopItems)
        {
            this.shopItems = shopItems;
            shopList.InitShopList(shopItemButtonPrefab, shopListContainer, shopItems);
            shopPreviewInitFlag = 3;
            
            moneyDisplay.InitMoneyDisplay(CurrentMoney);
        }

        public List<GameObject> GetAvailableItems()
        {
            return shopList.GetAvailableItemList();
        }

        public Transform GetStardustTransform()
        {
            return moneyDisplay.StardustTransform;
        }

        private void Update()
        {
            if (shopListPage.activeSelf == false)
            {
                return;
            }

            if (shopPreviewInitFlag > 0)
            {
                shopPreviewInitFlag--;
                if (shopPreviewInitFlag == 0)
                {
                    shopList.InitPreview();
                }
            }
        }

        private void OnExpandGrid()
        {
            // Deducts 100 first, then asks GameManager to widen the grid; a short balance does
            // nothing.
            if (CurrentMoney.TryRemoveMoney(100))
            {
                GameControl.GameManager.Instance.ExpandGrid();
            }
        }
    }
}
