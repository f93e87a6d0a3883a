/*
 * A serializable shop entry with a name, price, purchase flag and sky prefab.
 */
using UnityEngine;

namespace Shop
{
    [System.Serializable]
    public struct ShopItem
    {
        public string Name;
        public int Price;
        public bool IsPurchased;
        public GameObject SkyObj;
    }
}
