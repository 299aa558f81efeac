/*
 * Static helpers for isometric grid and world coordinates, UI sort comparisons, Hashtable building
 * and iTween punch effects, plus the help search for a material. HelperSearch takes the material's
 * productors and tries them in a fixed order: focusing a unit, the collection tab, the shop with
 * an item located by CategoryShopItem, and, in the treasure-island world, travel via
 * HelpManager.TravelHelp. It then raises DoubleHelpEvent with the result, which HelpManager turns
 * into HelpBuffer state.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using GameDataModel;
using UnityEngine;
using LitJson;

public static class Helper
{
    /// <summary>
    /// Raised at the end of HelperSearch with the searched sid and whether a route was found.
    /// </summary>
    public static Action<int, bool> DoubleHelpEvent;

    /// <summary>
    /// Inverts Grid2World with the same two constants and keeps fractions: world (0.44175, 0.4845)
    /// gives y = 2 + 1 = 3 and x = 2 - 1 = 1, so grid (1, 3).
    /// </summary>
    public static Vector2 World2Grid(Vector3 point)
    {
        Vector2 grid_point = new Vector2();
        grid_point.y = point.y / 0.24225f + point.x / 0.44175f;
        grid_point.x = point.y / 0.24225f - point.x / 0.44175f;
        return grid_point;
    }
    /// <summary>
    /// Each coordinate is made absolute and truncated to an int, so (-1.7, 3.2) is placed as cell
    /// (1, 3): x = (3 - 1) * 0.44175 / 2 = 0.44175, y = 4 * 0.24225 / 2 = 0.4845, z = 0.
    /// </summary>
    public static Vector3 Grid2World(float grid_x, float grid_y)
    {
        Vector3 result = new Vector3();
        result.x = ((int)Mathf.Abs(grid_y) - (int)Mathf.Abs(grid_x)) * 0.44175f / 2;
        result.y = ((int)Mathf.Abs(grid_y) + (int)Mathf.Abs(grid_x)) * 0.24225f / 2;
        result.z = 0;
        return result;
    }

    /// <summary>
    /// Orders by ascending SortOrder; when either transform lacks an ISortable the pair compares as
    /// equal.
    /// </summary>
    public static int SortUIGrid(Transform item1, Transform item2)
    {
        ISortable isort1 = item1.GetComponent<ISortable>();
        ISortable isort2 = item2.GetComponent<ISortable>();
        int retVal = 0;
        if (isort1 != null && isort2 != null)
        {
            if (isort1.SortOrder > isort2.SortOrder)
                retVal = 1;
            else if (isort1.SortOrder < isort2.SortOrder)
                retVal = -1;
        }

        return retVal;
    }

    /// <summary>
    /// Same test with the signs swapped, giving descending SortOrder.
    /// </summary>
    public static int SortUIGridReverse(Transform item1, Transform item2)
    {
        ISortable isort1 = item1.GetComponent<ISortable>();
        ISortable isort2 = item2.GetComponent<ISortable>();
        int retVal = 0;
        if (isort1 != null && isort2 != null)
        {
            if (isort1.SortOrder < isort2.SortOrder)
                retVal = 1;
            else if (isort1.SortOrder > isort2.SortOrder)
                retVal = -1;
        }
        return retVal;
    }

    /// <summary>
    /// Pairs arguments as key, value, so Hash("a", 1, "b", 2) yields {a: 1, b: 2}; an odd count
    /// logs an error and returns null, and a repeated key makes Hashtable.Add throw.
    /// </summary>
    public static Hashtable Hash(params object[] args)
    {
        Hashtable hashTable = new Hashtable(args.Length / 2);
        if (args.Length % 2 != 0)
        {
            Debug.LogError("Helper.Hash: Hash requires an even number of arguments!");
            return null;
        }
        else {
            for (int i = 0; i < args.Length - 1; i += 2)
                hashTable.Add(args[i], args[i + 1]);
            return hashTable;
        }

    }

    public static void TweenPunchScale(List<GameObject> objs, float dx = 0.08f)
    {
        foreach (GameObject obj in objs)
        {
            iTween.PunchScale(obj, iTween.Hash("x", dx, "time", 0.8f));
        }
    }

    public static void TweenPunchScale(GameObject obj, Vector2 scaleVector)
    {
        iTween.PunchScale(obj, iTween.Hash("x", scaleVector.x, "y", scaleVector.y, "time", 0.8f));
    }

    /// <summary>
    /// Uses world space, unlike the list overload below, which passes no space option.
    /// </summary>
    public static void TweenPunchPosition(GameObject obj, Vector2 offset)
    {
        iTween.PunchPosition(obj, iTween.Hash("x", offset.x, "y", offset.y, "time", 0.8f, "space", Space.World));
    }

    public static void TweenPunchPosition(List<GameObject> objs, float dx)
    {
        foreach (GameObject obj in objs)
        {
            iTween.PunchPosition(obj, iTween.Hash("x", dx, "time", 0.8f));
        }
    }
    /// <summary>
    /// Returns the shop category of the current land that lists searchedSid, or Invisible. The
    /// category must be defined in ShopItemType and enabled in the scene config. The item must be
    /// energy or bundled and visible in storage, and the first match wins.
    /// </summary>
    public static ShopItemType CategoryShopItem(int searchedSid)
    {
        bool shopItemFinded = false;
        string shopWorldName = WorldManager.instance.currentWorldName;
        // The current world name is parsed as the land id, so a non-numeric name throws here.
        DictInt_DictIntInt shopCollection = GameData.GetModel<LandsDataModel>().GetLand(int.Parse(shopWorldName)).Shop;
        ShopItemType[] configShopItemTypes = SceneConfigManager.CurrentSceneConfig.ShopItemTypes;

        foreach (int cat in shopCollection.Keys)
        {
            DictInt_Int itemSection = shopCollection[cat];
            // A numeric key parses to an enum value even with no matching member, which the
            // IsDefined check below filters out.
            ShopItemType itemTypeInBank = (ShopItemType)Enum.Parse(typeof(ShopItemType), cat.ToString());
            bool hasItemTypeInConfig = configShopItemTypes.Contains(itemTypeInBank);
            bool isKeyContainsTypeInBank = Enum.IsDefined(typeof(ShopItemType), itemTypeInBank);

            if (!isKeyContainsTypeInBank || !hasItemTypeInConfig)
                continue;

            var items = new List<KeyValuePair<int, int>>();

            foreach (int itemInSection in itemSection.Keys)
            {
                if (searchedSid != itemInSection) continue;
                // A storage lookup that throws is logged and only that item is skipped.
                try
                {
                    bool isEnergy = GameData.GetModel<StorageDataModel>().GetStorageType(itemInSection) == "energy";
                    bool isContainsBundle = AssetBundleLoader.instance.ContainsInbundles(itemInSection);
                    if (!isContainsBundle && !isEnergy)
                        continue;
                    bool isVisible = GameData.GetModel<StorageDataModel>().IsVisible(itemInSection);
                    if (!isVisible) continue;
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Debug.Log(string.Format("Item with sid: {0}, category: {1}_{2} not found in Storage", itemInSection, (int)itemTypeInBank, itemTypeInBank));
                    continue;
                }
                bool isVisibleInBank = Convert.ToBoolean(int.Parse(itemSection[itemInSection].ToString()));
                int order = GameData.GetModel<StorageDataModel>().GetOrder(itemInSection);
                if (!isVisibleInBank)
                    order = order + 5000;

                int key = itemInSection;
                items.Add(new KeyValuePair<int, int>(key, order));
                shopItemFinded = true;
                return (ShopItemType)Enum.Parse(typeof(ShopItemType), cat.ToString());
            }
        }
        return ShopItemType.Invisible;
    }

    /// <summary>
    /// Highlights the sid in the stock window only when it is a shop unit with a nonzero marketId,
    /// and returns whether it did.
    /// </summary>
    public static bool GoToStock(StockWindow stock, int sid)
    {
        bool goToStock = false;
        int sid_item = sid;

        ShopUnitDataModel shopModel = GameData.GetModel<ShopUnitDataModel>();

        // Check Stock Highlight 
        bool isFindShopUnit = shopModel.Contains(sid_item);
        bool isSaleItem = isFindShopUnit && shopModel.GetShopUnit(sid_item).marketId != 0;

        if (isSaleItem)
        {
            GameDataType itemType = GameData.GetModel<IndexerDataModel>().GetSIDType(sid_item);
            stock.HighlightItem(sid_item, itemType);

            goToStock = true;
        }

        return goToStock;
    }

    public static void HelperSearch(int matSid)
    {
        // Mat sid

        bool wantFulfilled = false;

        var storage = GameData.GetModel<StorageDataModel>();

        // Diagnostic log of the first productor's title, or that none exists.
        if (GameData.GetModel<MaterialProductorsDataModels>().Contains(matSid))
        {
            List<int> productorsSIDint = GameData.GetModel<MaterialProductorsDataModels>().GetMaterialProductors(matSid).Productors;
            List<int> productorSid = productorsSIDint.Select(sid => sid).ToList();
            UnityEngine.Debug.LogWarning("Sid: " + matSid + " productor: " + Lang.GetTitle(productorSid[0]));
        }
        else
        {
            UnityEngine.Debug.LogWarning("Sid: " + matSid + " No productor");
        }

        // Materials without productors skip every route and report false.
        if (GameData.GetModel<MaterialProductorsDataModels>().Contains(matSid))
        {
            WindowManager.instance.ClearQueue();
            List<int> productorsSIDint = GameData.GetModel<MaterialProductorsDataModels>().GetMaterialProductors(matSid).Productors;
            List<int> productorSid = productorsSIDint.Select(sid => sid).ToList();

            // GetOpenResource is tried first and its Resource sent UnderAll; only when it returns
            // null does the search module look, passing the material sid.
            Unit unit = App.instance.GetOpenResource(productorSid);

            if (unit != null)
            {
                Resource resource = unit.GetComponent<Resource>();
                resource.UnderAll();
            }
            else
            {
                var searchResult = SearchUnit.SearchUnitModule.Instance.FindUnitFromHelp(productorSid, false, matSid.ToString(), string.Empty, null);
                unit = searchResult.unit;
            }

            // Unity's bool conversion treats a null or destroyed unit as false. The unit is picked
            // and sent OnHelp with JSON naming the material: matSid 42 gives {"target" : [42]}.
            if (unit)
            {
                RaycastThrow.Instance.pickedUnit = unit.gameObject;

                OnHelpParameter param = new OnHelpParameter { QuestID = string.Empty, jsonData = JsonMapper.ToObject("{\"target\" : [" + matSid.ToString() + "]}") };
                unit.OnHelp(param);
                wantFulfilled = true;
            }

            /*
             * Do: На этом шаге проверяем, не есть ли искомый материал ключ для чего-то в коллекции или в магазине
             */
            if (!wantFulfilled)
            {
                // Each Collection-type productor queues the collection tab with the material
                // highlighted, so several such productors queue several windows.
                for (int i = 0; i < productorsSIDint.Count; i++)
                {
                    if (storage.GetData(productorsSIDint[i]).Type == "Collection")
                    {
                        Hashtable _params = new Hashtable();
                        _params.Add("highlight", matSid.ToString());
                        _params.Add("section", SuperBank.BankTabsList.CollectionWindow);
                        WindowManager.instance.AddWindowToQueue(WindowUtility.superRatingWindow, WindowPriority.Normal, _params);
                        wantFulfilled = true;
                    }
                }
            }

            // In the treasure-island world the shop route is skipped; the travel route below runs
            // instead if nothing has succeeded yet.
            var blockByFeatures = WorldManager.instance.IsTreasureIslandWorld;

            // Productors are tried in order and the first with a shop category is highlighted; if
            // none has one the shop still opens, without highlight keys, and wantFulfilled stays
            // false.
            if (!blockByFeatures && !wantFulfilled && productorsSIDint.Count > 0)
            {
                int closedSid = 0;
                ShopItemType types = ShopItemType.Invisible;
                foreach (var sid in productorsSIDint)
                {
                    types = Helper.CategoryShopItem(sid);
                    if (types != ShopItemType.Invisible)
                    {
                        wantFulfilled = true;
                        closedSid = sid;
                        break;
                    }
                }

                Hashtable _params = new Hashtable();
                _params.Add("section", SuperBank.BankTabsList.Shop);
                if (wantFulfilled)
                {
                    _params.Add("highlightSid", closedSid);
                    _params.Add("highlightType", types);
                }
                WindowManager.instance.AddWindowToQueue(WindowUtility.superBankWindow, WindowPriority.Normal, _params);
            }
            if (blockByFeatures && !wantFulfilled)
            {
                int parseSid = matSid;
                // This test always holds inside the outer branch, so the territory comes from the
                // first productor.
                if (GameData.GetModel<MaterialProductorsDataModels>().Contains(matSid)) //is mat
                {
                    parseSid = GameData.GetModel<MaterialProductorsDataModels>().GetMaterialProductors(matSid).Productors.First();
                }
                string territory = TerritoryManager.Instance.TerritoryOfMat(parseSid.ToString());
                // Registered before the null check, so HelpManager's handlers are armed even when
                // no territory is found.
                HelpManager.Instance.TravelHelp(territory, matSid.ToString());
                if (territory != null)
                {
                    Hashtable _params = new Hashtable();
                    _params.Add("highlight", territory);
                    _params.Add("title", territory);
                    WindowManager.instance.AddWindowToQueue(WindowUtility.travelWindow, WindowPriority.Normal, _params);
                    wantFulfilled = true;
                }
            }
        }
        // Subscribers learn the result whether or not any route ran.
        DoubleHelpEvent?.Invoke(matSid, wantFulfilled);
    }

    /// <summary>
    /// Passes the zone id and its land id to every island the user owns.
    /// </summary>
    public static void ZoneHelp(int zone_id)
    {
        int land_id = GameData.GetModel<ZonesDataModel>().GetZone(zone_id).land;
        foreach (Island il in UserController.instance.Islands)
        {
            il.OnHelp(zone_id, land_id);
        }
    }

    public static void TerritoryHelp(string sid)
    {
        Hashtable param;
        Hashtable _params = new Hashtable();
        _params.Add("highlight", sid);
        _params.Add("title", sid);
        param = _params;
        WindowManager.instance.AddWindowToQueue(WindowUtility.travelWindow, WindowPriority.Normal, param);
    }

    /// <summary>
    /// Uses NGUI's corner order, where index 1 is top-left and 3 bottom-right; each side the target
    /// crosses adds a flag, so sticking out left and above gives Left | Top = 3, and fully inside
    /// gives 0.
    /// </summary>
    public static Corners IsRectangleOut(UIRect baseRect, UIRect targetRect)
    {
        Corners corner = default(Corners);
        if (targetRect.worldCorners[1].x < baseRect.worldCorners[1].x)
        {
            corner |= Corners.Left;
        }
        if (targetRect.worldCorners[1].y > baseRect.worldCorners[1].y)
        {
            corner |= Corners.Top;
        }
        if (targetRect.worldCorners[3].x > baseRect.worldCorners[3].x)
        {
            corner |= Corners.Right;
        }
        if (targetRect.worldCorners[3].y < baseRect.worldCorners[3].y)
        {
            corner |= Corners.Bottom;
        }

        return corner;
    }

    /// <summary>
    /// Flag values combine; the zero value means no side is out.
    /// </summary>
    [Flags]
    public enum Corners
    {
        Top = 1 << 0,
        Left = 1 << 1,
        Bottom = 1 << 2,
        Right = 1 << 3,
    }
}
