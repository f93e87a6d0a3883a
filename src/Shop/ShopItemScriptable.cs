using System.Collections.Generic;
using UnityEngine;

namespace Shop
{
    /// <summary>
    /// Asset holding the catalogue. IsPurchased is written at runtime onto these same ShopItem
    /// entries.
    /// </summary>
    [CreateAssetMenu(fileName = "ShopItem", menuName = "Shop/ShopItem")]
    public class ShopItemScriptable : ScriptableObject
    {
        public List<ShopItem> shopItems;
    }
}
