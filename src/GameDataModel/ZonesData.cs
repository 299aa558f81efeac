/*
 * Serializable zone description, stored by zone ID in ZonesDataCollection. price and require are
 * dictionaries with integer keys and values.
 */
using GameDataModel;
using LitJson;
using UnityEngine;

namespace GameDataModel
{
    /// <summary>
    /// One zone.
    /// </summary>
    [System.Serializable]
    public class ZonesData
    {
        public bool Visible;
        public int Order;
        public string  View;
        public string Title;
        public string Description;
        public int land;
        public DictInt_Int price;
        public DictInt_Int require;
    }
}
