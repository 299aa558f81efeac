/// <summary>
/// Plain data for one stock slot, filled by StockItem.GetShopItemData; Price holds an XOR-encrypted
/// value.
/// </summary>
[System.Serializable]
public class StockItemData
{
    // Название
    public string Name;

    // Цена предмета в валюте
    public int Price;

    public int Currency;

    public int ItemSid;

    public int ItemCount;

    public GameDataType ItemType; 

    public bool CanSold;

    public bool CanPlace;
}
