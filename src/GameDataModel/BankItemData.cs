/*
 * Serializable bank offer built by BankItemDataParser. Sid is the storage key, and Price is the
 * int-keyed map the parser sorts by.
 */
using System;

namespace GameDataModel
{
    [Serializable]
    public class BankItemData
    {
        public int    Sid; //"1",
        public string Description;
        public int    Extra;// kickback % for coins
        public int    Offertype;  //" : "0",
        public int    Order;  //" : "1",
        public int    Discount;  //" : "0",
        public string Preview; //" : "CurrencyInstantGold100_PREVIEW",
        public DictInt_Int Price;// : "4",
        /// <summary>
        /// SocialPrice is keyed by string, unlike Price, and is read from the "socialprice" field.
        /// </summary>
        public DictString_Int SocialPrice;// : "149",

        public string Title;// : "CurrencyInstantGold100_TITLE",
        public string Type;// : "Coins",
        public string View;// : "CurrencyInstantGold100_VIEW",
    }
}
