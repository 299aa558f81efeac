/*
 * Serializable data holders for sales. ActionData describes one promo action as filled by
 * PromoDataJsonParser. BigsaleData describes one big sale with its unlock range and item list.
 * BigsaleItemData describes one item offer with its old and new price.
 */
using System;
using System.Collections.Generic;

namespace GameDataModel
{
    [Serializable]
    public class ActionData
    {
        public string ID;
        public int order;
        public ActionType type;
        public int startTime;
        /// <summary>
        /// Unsigned because the promo parser reads it with GetUIntFromJson; BigsaleData.duration
        /// stays a signed int.
        /// </summary>
        public uint duration;
        public bool multipleBuy;
        public bool agressive;
        public string picture;
        public int unlockQuest;
        public int unlockLevel;
        public int levelTo;
        public string SaleIco;
        public string Title;
        public string Reference;
        public string Image;
        public string BackGround;
        public DictInt_Int items;
        public DictInt_Int extra;
        /// <summary>
        /// Filled from the action's "price" object, whose keys stay strings.
        /// </summary>
        public DictString_Int socialPlatformPrice;
        public DictInt_Int itemsOrder;
    }

    [Serializable]
    public class BigsaleData
    {
        public string ID;
        public int order;
        public string title;
        public ActionType type;
        public int personageID;
        public int startTime;
        public int duration;
        public List<BigsaleItemData> items;
        public string socialPlatform;
        public int unlockQuest;
        public int unlockLevel;
        public int levelTo;
    }

    [Serializable]
    public class BigsaleItemData
    {
        public DictInt_Int items;
        public int sid;
        public int count;
        public int priceOld;
        public int priceNew;
    }
}
