/*
 * Computes, for one sid and shop group, everything a shop cell shows: name, price and currency,
 * required level, counts and availability flags. The constructor reads static game-data models in
 * layers, and each later source overrides the earlier ones: the storage-type record, then the shop
 * group, then the shop-unit level table, then the price dictionary and its level. The price is
 * kept XOR-masked with a per-instance key created on first use, so it must be read through
 * DecryptValue, as ShopItem.ItemPrice does. Each instance is a snapshot that ShopItem rebuilds
 * after purchases.
 */
using System.Linq;

[System.Serializable]
public class ShopItemData
{
    /// <summary>
    /// -1 means no key has been generated yet. The first Encrypt or Decrypt call creates one.
    /// </summary>
    private int XORKey = -1;

    public string Name;

    public int Price;
    public int Currency;
    public int RequiredLevel;

    public int ItemSid;

    //count of items on the map and in player's stock now
    public int ItemsCount;

    //max count of items, that could be on the map
    public int MaxCount;

    public ShopItemType ItemType;
    public bool IsAvailableByCount;
    public bool IsAvailableByLevel;
    public bool IsAvailableByLocation;

    public bool IsStockItem;
	public int Prestige;

    private ShopItemData() { }

    public ShopItemData(int itemSid, ShopItemType itemType)
    {
        bool canOpenByLocation = true;
        bool canOpenByLevel = true;
        bool isAvailableByCount = true;
        int requiredLevel = 0;
        // An sid listed in ShopItemsData counts as unlocked whatever the user level.
        bool isOpenItem = SceneGameData.instance.ShopItemsData.Contains(itemSid);
        bool isStockItem = false;
        int mapCount = 0;
        int price = 0;
        int currency = 0;
        DictInt_Int priceDict = null;
        int priceLevel = 0;


        GameDataModel.ShopUnitData shopUnit = null;
        GameDataModel.ShopUnitDataModel shopUnitModel = GameData.GetModel<GameDataModel.ShopUnitDataModel>();

        if (shopUnitModel.Contains(itemSid))
        {
            shopUnit = shopUnitModel.GetShopUnit(itemSid);
        }

        int itemsCount = 0;
        int countInStock = Stock.instance.GetMaterialCount(itemSid);
        // Copies on the map plus copies held in stock.
        itemsCount = UnitsManager.instance.GetCount(itemSid) + countInStock;

        string storageType = GameData.GetModel<GameDataModel.StorageDataModel>().GetStorageType (itemSid);
        // The storage type selects which data model supplies the price dictionary, level and map
        // cap. Types not listed leave them unset.
        switch (storageType) {
        case "hut":
            GameDataModel.HutData hut = GameData.GetModel<GameDataModel.HutDataModel>().GetHut (itemSid);
            priceDict = hut.Price;
            priceLevel = hut.Level;
            mapCount = hut.CountOnMap;
            break;
        case "singledecor":
            GameDataModel.SingledecorData signleDecor = GameData.GetModel<GameDataModel.SingledecorDataModel>().GetSingledecor (itemSid);
            priceDict = signleDecor.Price;
            priceLevel = signleDecor.Level;
            mapCount = signleDecor.CountOnMap;
            break;
        case "bfloors":
            GameDataModel.BFloorsData bfloors = GameData.GetModel<GameDataModel.BFloorsDataModel>().GetData (itemSid);
            priceDict = bfloors.Price;
            priceLevel = bfloors.RequiredLevel;
            requiredLevel = bfloors.RequiredLevel;
            mapCount = bfloors.CountOnMap;
            break;
        case "hfloors":
            GameDataModel.HFloorsData hfloors = GameData.GetModel<GameDataModel.HFloorsDataModel>().GetData (itemSid);
            priceDict = hfloors.Price;
            mapCount = hfloors.CountOnMap;
            break;
        case "golden":
            GameDataModel.GoldenData golden = GameData.GetModel<GameDataModel.GoldenDataModel>().GetGolden (itemSid);
            priceDict = golden.Price;
            priceLevel = golden.Level;
            mapCount = golden.CountOnMap;
            break;
        case "energy":
            GameDataModel.EnergyData energy = GameData.GetModel<GameDataModel.EnergyDataModel>().GetEnergyData (itemSid);
            priceDict = energy.Price;
            priceLevel = energy.Level;
            break;
        case "walkgolden":
            GameDataModel.WalkGoldenData walk = GameData.GetModel<GameDataModel.WalkGoldenDataModel>().GetWalkGolden (itemSid);
            priceDict = walk.Price;
            priceLevel = walk.Level;
            break;
        case "tree":
            GameDataModel.FoodPlantData foodPlant = GameData.GetModel<GameDataModel.FoodPlantDataModel>().GetFoodPlant (itemSid);
            priceDict = foodPlant.Price;
            priceLevel = foodPlant.Level;
            break;
        case "field":
            GameDataModel.FieldTileData fieldTile = GameData.GetModel<GameDataModel.FieldTileModel>().GetFieldTileData (itemSid);
            priceDict = fieldTile.Price;
            priceLevel = fieldTile.Level;
            break;
        case "decor":
            GameDataModel.DecorData decor = GameData.GetModel<GameDataModel.DecorDataModels>().GetDecor (itemSid);
            priceDict = decor.Price;
            priceLevel = decor.Level;
            break;
        }

        // The shop group overrides the price and level for decor, animals and resources.
        switch (itemType)
        {
            case ShopItemType.Decor:
                GameDataModel.DecorData decor = GameData.GetModel<GameDataModel.DecorDataModels>().GetDecor(itemSid);
                priceDict = decor.Price;
                priceLevel = decor.Level;
                break;
            case ShopItemType.Animals:
                GameDataModel.AnimalData unit = GameData.GetModel<GameDataModel.AnimalDataModel>().GetAnimal(itemSid);
                priceDict = unit.Price;
                priceLevel = unit.Level;
                break;
            case ShopItemType.Resources:
                GameDataModel.ResourceData res = GameData.GetModel<GameDataModel.ResourceDataModels>().GetResource(itemSid);
                priceDict = res.Price;
                priceLevel = res.Level;
                break;
        }



        if (shopUnit != null)
        {
            // Uses the level entry for the next copy. For example, with 2 on the map and 5 level
            // entries, entry 3 is used. The clamp keeps the index between 1 and the entry count.
            int countOnMap = UnitsManager.instance.GetCount(itemSid) + 1;
            int maxLevelOnMap = UnityEngine.Mathf.Clamp(countOnMap, 1, shopUnit.UnitInstance.Level.Keys.Count);
            int levelReq = shopUnit.UnitInstance.Level[maxLevelOnMap];
            bool userLevelEnough = User.instance.userLevel >= levelReq || isOpenItem;

            requiredLevel = levelReq;
            canOpenByLevel = userLevelEnough;

            // Cost is indexed one lower than the Level key. Its first key is taken as the
            // currency.
            DictInt_Int dict = shopUnit.UnitInstance.Cost[maxLevelOnMap - 1];
            currency = dict.Keys.First();
            price = shopUnit.UnitInstance.Cost[maxLevelOnMap - 1][currency];

        }

        if (shopUnit != null)
        {
            int count = (UnitsManager.instance.FindBySid(itemSid, false, false) != null) ? UnitsManager.instance.GetCount(itemSid) : 0;
            if (shopUnit.CountOnMap == 0)
            {
                isAvailableByCount = true;
            }
            else
            {
                isAvailableByCount = shopUnit.CountOnMap > count;
            }
            
            mapCount = shopUnit.CountOnMap;
        }
        
        // A price dictionary, when present, overrides the shop-unit cost.
        if (priceDict != null && priceDict.Count > 0)
        {
            currency = priceDict.FirstOrDefault().Key;
            price = priceDict[currency];
        }
        
        // A nonzero level from the data record replaces the shop-unit requirement.
        if (priceLevel != 0)
        {
            requiredLevel = priceLevel;
            canOpenByLevel = User.instance.userLevel >= (requiredLevel) || isOpenItem;
        }

        if (GameData.GetModel<GameDataModel.StorageDataModel>().GetStorageType(itemSid) == "energy")
        {
            isStockItem = true;
        }

        // A locked item is shown as an unlock offer in currency 3, priced at the required level.
        // For example, level 12 costs 12.
        if (!canOpenByLevel) {
            currency = 3;
            price = requiredLevel;
        }

        if (currency == 0 && priceDict != null && priceDict.Count > 0) {
            currency = priceDict.First().Key;
            price = priceDict.First().Value;
        }

        // A cap of 0 means unlimited. Otherwise the item stays available while copies are below
        // the cap, so 3 copies with a cap of 3 means sold out. This replaces the value set in the
        // shop-unit block.
        if (mapCount == 0)
        {
            isAvailableByCount = true;
        }
        else
        {
            isAvailableByCount = itemsCount < mapCount;
        }

        // Sold-out items never count as locked, so NeedOpenItem is false for them.
        if (!isAvailableByCount)
        {
            canOpenByLevel = true;
        }

        Currency = currency;
        IsAvailableByLevel = canOpenByLevel;
        IsAvailableByLocation = canOpenByLocation;
        IsAvailableByCount = isAvailableByCount;
        ItemSid = itemSid;
        RequiredLevel = requiredLevel;
        Price = EncryptValue(price);
        ItemType = itemType;

        GameDataModel.StorageData ItemData = GameData.GetModel<GameDataModel.StorageDataModel>().GetData (itemSid);
        Name = Lang.GetTitle (itemSid);
        IsStockItem = isStockItem;
        MaxCount = mapCount;
        ItemsCount = itemsCount;
		Prestige = GameData.GetModel<GameDataModel.PrestigeDataModel>().PrestigeOf(itemSid);

    }

    /// <summary>
    /// True when the item is blocked only by level. The constructor always sets
    /// IsAvailableByLocation to true.
    /// </summary>
    public bool NeedOpenItem
    {
        get { return !IsAvailableByLevel && IsAvailableByLocation; }
    }

    public void CreateXORKey()
    {
        XORKey = KeyGenerator.GenerateXORKey();
    }

    public int EncryptValue(int value)
    {
        if (XORKey == -1)
        {
            CreateXORKey();
        }

        // XOR is its own inverse, so DecryptValue with the same key restores the value: 150 masked
        // and unmasked gives 150.
        return value ^ XORKey;
    }

    public int DecryptValue(int value)
    {
        if (XORKey == -1)
        {
            CreateXORKey();
        }

        return value ^ XORKey;
    }
}
