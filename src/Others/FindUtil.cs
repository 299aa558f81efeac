/*
 * Guides the player to a storage item by trying its search parameters. Find takes either the given
 * list or the item's own, and checkParameter sends each one to a finder chosen by condition until
 * one returns true. Finders open windows, highlight units and center the camera on them, or call a
 * unit's OnHelp; most clear the window queue first. Windows that need a 0.5 s delay open from
 * coroutines on the scene's FindUtil instance, which is found lazily with FindObjectOfType and
 * cached. These coroutines read args, itemToFindID and shopItemToFindType, set by the static
 * finders just before, so a second search within that delay overwrites them.
 */
using UnityEngine;
using System.Collections;
using SuperBank;
using System;
using System.Collections.Generic;
using System.Linq;
using GameDataModel;
using Others;

namespace Others
{
    public class FindUtil : MonoBehaviour
    {
        private static FindUtil _instance;
        /// <summary>
        /// Title and message for the delayed notification window.
        /// </summary>
        static Hashtable args;

        static int itemToFindID;
        static ShopItemType shopItemToFindType;

        public static FindUtil instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<FindUtil>();
                }
                return _instance;
            }
        }
        
        public static bool Find(int sid, List<SearchParameter> SearchParameters = null)
        {
            // Unknown sids return false without trying any parameter.
            if (!GameData.GetModel<StorageDataModel>().Contains(sid))
                return false;

            bool result = false;

            StorageData data = GameData.GetModel<StorageDataModel>().GetData(sid);

            // A null or empty list falls back to the parameters stored with the item.
            if (SearchParameters == null || SearchParameters.Count == 0)
                SearchParameters = data.SearchParameters;

            foreach (SearchParameter param in SearchParameters)
            {
                // Parameters run in list order; the first success ends the search, and every
                // parameter is tried when all fail.
                if (checkParameter(param, data.sID))
                {
                    result = true;
                    break;
                }
            }

            return result;
        }

        private static bool checkParameter(SearchParameter searchParameter, int materialID, bool isHard = false)
        {
            bool result = false;
            // Storage data for the parameter's target is fetched before the switch and used by the
            // LAND case.
            StorageData data = GameData.GetModel<StorageDataModel>().GetData(searchParameter.target);
            switch (searchParameter.condition)
            {
                case SearchType.NOTIFICATION:

                    if (!result)
                        result = showNotificationWindow(searchParameter.additional);
                    break;
                case SearchType.LAND:

                    if (!result)
                    {
                        // Plant targets, matched without regard to case, go to a field search
                        // driven by the additional text; other targets are searched as units. Find
                        // calls this without isHard, so that unit search runs with false.
                        if (data.Type.ToLower() == "plant")
                        {
                            result = findMaterialOnIland(searchParameter.target, materialID, searchParameter.additional);
                        }
                        else
                        {
                            result = findOnIlands(searchParameter.target, materialID, isHard);
                        }
                    }

                    break;

                case SearchType.SHOP:

                    if (!result)
                        result = findInShop(searchParameter.target);
                    break;

                case SearchType.STOCK:
                    if (!result)
                        result = findInStock(searchParameter.target);
                    break;

                case SearchType.COLLECTION:

                    if (!result)
                        result = findInCollections(searchParameter.target, materialID);
                    break;

                case SearchType.ANOTHERWORLD:

                    if (!result)
                        result = FindInAnotherWorld(searchParameter.target.ToString());
                    break;

                case SearchType.QUEST:
                    if (!result)
                        result = FindInQuestWindow(searchParameter.additional);
                    break;

                case SearchType.EVENT:
                    if (!result)
                        result = FindEventWindow(searchParameter.additional);
                    break;

                case SearchType.MINIGAME:
                    if (!result)
                        result = FindMiniGameWindow(searchParameter.additional);
                    break;

                case SearchType.GAMERATING:
                    if (!result)
                        result = FindGameRating(searchParameter.additional);
                    break;
            }

            // Conditions without a case return false.
            return result;
        }

        private static bool showNotificationWindow(string localeKey)
        {
            // No key means no window and false, so Find moves on to the next parameter.
            if (string.IsNullOrEmpty(localeKey))
                return false;

            WindowManager.instance.ClearQueue();

            Hashtable table = new Hashtable();
            table.Add("title", Lang.localeDictionary["flash:1478015738627"]);
            table.Add("message", Lang.localeDictionary[localeKey]);

            // Stored statically because the coroutine reads it after its 0.5 s delay; true is
            // returned before the window is queued.
            args = table;

            instance.StartCoroutine(instance.delayedNotification());

            return true;
        }

        private IEnumerator delayedNotification()
        {
            yield return new WaitForSeconds(0.5f);

            WindowManager.instance.AddWindowToQueue(WindowUtility.simpleWindow, WindowPriority.Normal, args);
        }

        private static bool findOnIlands(int target, int matsid, bool isHard = false)
        {
            bool res = false;

            WindowManager.instance.ClearQueue();

            List<int> search_target = new List<int>() { target };

            List<int> search_id = search_target.Select(sid => sid).ToList();

            // FindUnitFromHelp receives the target list and the material sid as a string.
            SearchUnit.SearchUnitModule.UnitSearchResult result = SearchUnit.SearchUnitModule.Instance.FindUnitFromHelp(search_id, false, matsid.ToString());

            Unit unit = result.unit;

            // Unity's object test is false for null or destroyed units; with no unit the result
            // stays false.
            if (unit)
            {
                OnHelpParameter param = new OnHelpParameter();
                param.QuestID = "";
                // With matsid 42 and isHard false, the JSON is {"target" : [42],
                // "isHard":"False"}, the flag being the bool's ToString text.
                param.jsonData = LitJson.JsonMapper.ToObject("{\"target\" : [" + matsid.ToString() + "], \"isHard\":\"" + isHard.ToString() + "\"}");

                RaycastThrow.Instance.pickedUnit = unit.gameObject;

                // A unit behind a closed zone gets MoveToZoner instead of OnHelp and still counts
                // as found.
                if (unit.NeedCheckZone && !unit.IsThisGridIsOpen())
                {
                    unit.MoveToZoner();
                    res = true;
                }
                else
                {
                    res = unit.OnHelp(param);
                }
            }

            return res;
        }

        /// <summary>
        /// Each sid is tried in turn for an opened unit nearest the camera, stopping at the first
        /// hit. Only when none is found and isHard is set does a second pass accept any unit of
        /// those sids.
        /// </summary>
        public static bool FindMapTargets(int needSid, List<int> mapsTargets, bool isHard = false)
        {
            WindowManager.instance.ClearQueue();

            bool result = false;

            foreach (int sid in mapsTargets)
            {
                if (findOnMapOpenedClosestTarget(sid))
                    result = true;

                if (result)
                    break;
            }

            if (!result && isHard)
            {
                foreach (int sid in mapsTargets)
                {
                    if (findOnMapAnyTarget(sid))
                        result = true;

                    if (result)
                        break;
                }
            }
            return result;
        }

        private static bool findOnMapAnyTarget(int target)
        {
            List<Unit> units = UnitsManager.instance.FindAllBySid(target);

            if (units == null)
                return false;

            // Takes the first unit of the list. It is picked and highlighted before the viewport
            // check, so a false result still leaves it picked and highlighted.
            Unit unit = units[0];
            RaycastThrow.Instance.pickedUnit = unit.gameObject;
            HighlightUtil.HighlightObject(unit.gameObject);

            bool viewportResult = unit.GetViewportPos();

            if (!viewportResult)
                return false;

            // The camera centers only when GetViewportPos returns true.
            MonoSingleton<CameraScale>.Instance.cameraControl.CenterToGameObject(unit.gameObject);
            return true;
        }

        private static bool findOnMapOpenedClosestTarget(int target)
        {
            bool result = false;

            List<Unit> units = UnitsManager.instance.FindAllBySid(target);

            List<Unit> closedUnits = new List<Unit>();

            Unit closestUnit = null;
            float closestDistance = 1000000000f;

            if (units == null)
            {
                return false;
            }
            foreach (Unit unit in units)
            {
                // Only units for which IsThisGridIsOpen is true are kept.
                if (unit.IsThisGridIsOpen())
                    closedUnits.Add(unit);
            }

            float distance;
            foreach (Unit closedUnit in closedUnits)
            {
                // Distance uses Vector2, so depth is ignored; starting at 1e9 lets any nearer unit
                // replace the empty choice.
                distance = Vector2.Distance(closedUnit.transform.position, Camera.main.transform.position);

                if (distance < closestDistance)
                {
                    closestDistance = distance;
                    closestUnit = closedUnit;
                }
            }

            // Unlike findOnMapAnyTarget, a found unit returns true even when GetViewportPos fails;
            // in that case the camera stays put.
            if (closestUnit != null)
            {
                RaycastThrow.Instance.pickedUnit = closestUnit.gameObject;
                HighlightUtil.HighlightObject(closestUnit.gameObject);

                bool viewportResult = closestUnit.GetViewportPos();

                if (viewportResult)
                {
                    MonoSingleton<CameraScale>.Instance.cameraControl.CenterToGameObject(closestUnit.gameObject);
                }

                result = true;
            }

            return result;
        }

        private static void findOnMapTargetAndHighliht(int target)
        {
            List<Unit> units = UnitsManager.instance.FindAllBySid(target);

            // Highlights every unit with the sid, without picking any or moving the camera.
            foreach (Unit unit in units)
            {
                HighlightUtil.HighlightObject(unit.gameObject);
            }
        }

        private static bool FindInAnotherWorld(string worldName)
        {
            bool result = false;

            // The value "277" opens the friends list instead of the travel window.
            if (worldName == "277")
            {
                WindowManager.instance.ClearQueue();

                InterfaceManager.instance.OpenFriends();
                result = true;
                return result;
            }

            // A travel window highlighting worldName is queued only when another scene is active;
            // already being in that scene returns false.
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != worldName)
            {
                WindowManager.instance.ClearQueue();

                Hashtable table = new Hashtable();
                table.Add("highlight", worldName);

                WindowManager.instance.AddWindowToQueue(WindowUtility.travelWindow, WindowPriority.Normal, table);

                result = true;
            }

            return result;
        }

        private static bool FindInQuestWindow(string questId)
        {
            bool result = false;

            // The id is parsed as an int and must be among the open quests; this finder queues its
            // window without clearing the queue.
            if (questId != null && QuestManager.instance.openQuests.ContainsKey(int.Parse(questId)))
            {
                Hashtable table = new Hashtable();
                table.Add("highlight", questId);

                WindowManager.instance.AddWindowToQueue(WindowUtility.questWindow, WindowPriority.Normal, table);

                result = true;
            }
            return result;
        }

        private static bool FindGameRating(string gameRatingId)
        {
            bool result = false;

            // Any non-null id opens the rating window; the id is not otherwise read.
            if (gameRatingId != null)
            {
                WindowManager.instance.ClearQueue();
                GameRatingManager.instance.OpenWindow();
                result = true;
            }
            return result;
        }
        
        private static bool FindEventWindow(string eventId)
        {
            bool result = false;

            // "828" opens the event shop; any other non-null id opens the game event window.
            if (eventId == 828.ToString())
            {
                WindowManager.instance.ClearQueue();
                EventShopManager.instance.OpenWindow();
                return true;
            }

            if (eventId != null)
            {
                WindowManager.instance.ClearQueue();
                GameEventManager.instance.OpenGameEventWindow();
                result = true;
            }
            return result;
        }

        private static bool FindMiniGameWindow(string minigameId)
        {
            bool result = false;

            if (minigameId != null)
            {
                WindowManager.instance.ClearQueue();
                MiniGameManager.instance.OpenMiniGameWindow();
                result = true;
            }
            return result;
        }

        private static bool findInShop(int target)
        {
            bool result = false;

            // Returns false in the treasure island world and for targets of zero or below.
            if (!WorldManager.instance.IsTreasureIslandWorld && target > 0)
            {
                result = GoToShop(target);
            }

            return result;
        }

        public static bool GoToShop(int searchedSid)
        {
            bool result = false;

            string currentWorldName = WorldManager.instance.currentWorldName;
            // The shop data maps a category id to a dictionary keyed by item sid.
            DictInt_DictIntInt currentWorldShopData = GameData.GetModel<LandsDataModel>().GetLand(int.Parse(currentWorldName)).Shop;
            ShopItemType[] excludedIlandTabs = SceneConfigManager.CurrentSceneConfig.ShopItemTypes;

            foreach (int categoryIdOp in currentWorldShopData.Keys)
            {
                DictInt_Int categoryOp = currentWorldShopData[categoryIdOp];

                // Enum.Parse accepts numeric strings even for values without a named member, which
                // is why IsDefined is checked next.
                ShopItemType categoryType = (ShopItemType)Enum.Parse(typeof(ShopItemType), categoryIdOp.ToString());
                // Categories absent from the current scene config's ShopItemTypes are skipped.
                bool needDisplay = excludedIlandTabs.Contains(categoryType);

                bool isTabSidExist = Enum.IsDefined(typeof(ShopItemType), categoryType);
                if (!isTabSidExist || !needDisplay)    // Категории, которые не нужно отображать на острове пропускаются 
                {
                    continue;
                }

                List<KeyValuePair<int, int>> ShopItemsPairOrdered = new List<KeyValuePair<int, int>>();

                foreach (int unicSid in categoryOp.Keys)
                {
                    // Only the searched sid is handled in each category.
                    if (searchedSid != unicSid)
                        continue;

                    try
                    {
                        // Материалы, которые не находятся в AssetBundle не попадают в список сортировки
                        bool isEnergyStorageType = GameData.GetModel<StorageDataModel>().GetStorageType(unicSid) == "energy";
                        bool existInAssetBundle = AssetBundleLoader.instance.ContainsInbundles(unicSid);

                        // Energy-type items count as present without an asset bundle entry.
                        if (!existInAssetBundle && !isEnergyStorageType)
                            continue;

                        // Материалы, которые невидимы в магазене не попадают в список сортировки
                        bool isHidden = !GameData.GetModel<StorageDataModel>().IsVisible(unicSid);
                        if (isHidden)
                        {
                            continue;
                        }
                    }
                    catch (Exception e)
                    {
                        // A storage lookup that throws is logged with the sid and category, and
                        // the item is skipped.
                        Debug.LogException(e);
                        Debug.Log(string.Format("Item with sid: {0}, category: {1}_{2} not found in Storage", unicSid, (int)categoryType, categoryType));
                        continue;
                    }

                    // Nonzero shop values count as locked; unlocked items get 5000 added to their
                    // order, so order 12 becomes 5012.
                    bool isLocked = Convert.ToBoolean(int.Parse(categoryOp[unicSid].ToString()));
                    int unicOrdering = GameData.GetModel<StorageDataModel>().GetOrder(unicSid);

                    if (!isLocked)
                    {
                        unicOrdering += 5000;
                    }

                    int shopItemToFindId = unicSid;

                    ShopItemsPairOrdered.Add(new KeyValuePair<int, int>(shopItemToFindId, unicOrdering));

                    result = true;

                    // The sid and category are stored for delayedHighlight, which is started by
                    // name. The break ends only this category, so a sid shown in several
                    // categories starts one highlight per category, and the last category stays in
                    // the fields.
                    itemToFindID = shopItemToFindId;
                    shopItemToFindType = categoryType;

                    instance.StartCoroutine("delayedHighlight");

                    break;
                }
            }

            return result;
        }

        private IEnumerator delayedHighlight()
        {
            // The queue is cleared before the wait, so windows queued during the 0.5 s stay
            // queued.
            WindowManager.instance.ClearQueue();
            yield return new WaitForSeconds(0.5f);

            Hashtable table = new Hashtable();
            table.Add("highlightSid", itemToFindID);

            string currentWorldName = WorldManager.instance.currentWorldName;
            DictInt_DictIntInt currentWorldShopData = GameData.GetModel<LandsDataModel>().GetLand(int.Parse(currentWorldName)).Shop;

            // Category 8 of the current shop decides the section: GoldenDecor when it contains the
            // sid, otherwise Shop.
            bool shopContainsUniqDecor = currentWorldShopData[8].ContainsKey(itemToFindID);
            var goldenModel = GameData.GetModel<GoldenDataModel>();

            if ((goldenModel.Contains(itemToFindID) && shopContainsUniqDecor) || shopContainsUniqDecor)
            {  // Проверка на принадлежность к Королевскому Банку
                table.Add("section", BankTabsList.GoldenDecor);
            }
            else
            {
                table.Add("section", BankTabsList.Shop);
            }
            table.Add("highlightType", shopItemToFindType);

            WindowManager.instance.AddWindowToQueue(WindowUtility.superBankWindow, WindowPriority.Normal, table);
        }

        private static bool findInStock(int target)
        {
            bool result = false;

            if (!WorldManager.instance.IsTreasureIslandWorld)
            {
                int sidInStock = target;

                // Only items with a positive stock count open the stock window.
                if (Stock.instance.GetMaterialCount(sidInStock) > 0)
                {
                    WindowManager.instance.ClearQueue();
                    itemToFindID = sidInStock;
                    result = true;
                    instance.StartCoroutine("delayedStockHighlight");
                }
            }

            return result;
        }

        private IEnumerator delayedStockHighlight()
        {
            yield return new WaitForSeconds(0.5f);

            WindowManager.instance.AddWindowToQueue(WindowUtility.stockWindow, WindowPriority.Normal);

            // The stock window is fetched right after queueing and asked to highlight the sid
            // across all data types.
            StockWindow stw = WindowManager.instance.GetWindow<StockWindow>(WindowUtility.stockWindow);

            stw.HighlightItem(itemToFindID, GameDataType.All);
        }
        
        private static bool findInCollections(int target, int matsid)
        {
            bool result = false;

            if (!WorldManager.instance.IsTreasureIslandWorld)
            {
                var storageModel = GameData.GetModel<StorageDataModel>();

                // The type is compared case-sensitively here, unlike in the LAND case.
                if (!result && storageModel.GetData(target).Type == "collection")
                {
                    WindowManager.instance.ClearQueue();

                    Hashtable table = new Hashtable();
                    // The highlight carries the material sid, not the target.
                    table.Add("highlight", matsid.ToString());
                    table.Add("section", BankTabsList.CollectionWindow);

                    WindowManager.instance.AddWindowToQueue(WindowUtility.superRatingWindow, WindowPriority.Normal, table);

                    result = true;
                }
            }

            return result;
        }

        public static void OpenFacebookChecked()
        {
            WindowManager.instance.ClearQueue();

            // When the quick internet check passes, the login notice opens at high priority with
            // particles and no check box; otherwise the no-internet window opens.
            if (NetworkManager.checkInternetQuick())
            {
                Hashtable table = new Hashtable();
                table.Add("needParticles", true);
                table.Add("needCheckBox", false);

                WindowManager.instance.AddWindowToQueue(WindowUtility.loginNoticeWindow, WindowPriority.High, table);
            }
            else
            {
                WindowManager.instance.AddWindowToQueue(WindowUtility.noInternetWindow, WindowPriority.High);
            }

        }

        public static void OpenRateChecked()
        {
            WindowManager.instance.ClearQueue();

            // Same internet check and options as OpenFacebookChecked, applied to the rate window.
            if (NetworkManager.checkInternetQuick())
            {
                Hashtable table = new Hashtable();
                table.Add("needParticles", true);
                table.Add("needCheckBox", false);

                WindowManager.instance.AddWindowToQueue(WindowUtility.rateWindow, WindowPriority.High, table);
            }
            else
            {
                WindowManager.instance.AddWindowToQueue(WindowUtility.noInternetWindow, WindowPriority.High);
            }
        }
        private static bool findMaterialOnIland(int target, int matsid, string activity)
        {
            PlantData plantData = GameData.GetModel<PlantDataModel>().GetPlant(target);

            int id = 0;

            // Keeps the first key in Outs' enumeration order that is not a currency; id stays 0
            // when every output is a currency.
            foreach (KeyValuePair<int, int> pair in plantData.Outs)
            {
                if (id == 0)
                {
                    if (!Stock.IsCurrency(pair.Key))
                    {
                        id = pair.Key;
                    }
                }
            }

            // The activity is matched case-insensitively against boost, plant and harvest;
            // anything else returns false.
            if (activity.ToLower() == "boost")
            {
                return findMaterialToBoost(id);
            }
            else if (activity.ToLower() == "plant")
            {
                return findMaterialToPlant(id, matsid);
            }
            else if (activity.ToLower() == "harvest")
            {
                return findMaterialToCollect(id);
            }

            return false;
        }
        private static bool findMaterialToBoost(int target)
        {
            bool result = false;

            WindowManager.instance.ClearQueue();

            // Units with sid 9 are cast to FieldTile; the first one in Product state whose outSid
            // equals the target gets OnHelp(null).
            List<Unit> units = UnitsManager.instance.FindAllBySid(9);          

            foreach (Unit unit in units)
            {
                FieldTile item = (FieldTile)unit;

                if (item.unitState != Unit.UnitState.Product)
                    continue;
                

                if (item != null && item.outSid == target)
                {
                    item.OnHelp(null);
                    result = true;
                    break;
                }
            }

            return result;
        }

        private static bool findMaterialToCollect(int target)
        {
            bool result = false;

            WindowManager.instance.ClearQueue();

            // Same as findMaterialToBoost, but for tiles in NeedCollect state.
            List<Unit> units = UnitsManager.instance.FindAllBySid(9);

            foreach (Unit unit in units)
            {
                FieldTile item = (FieldTile)unit;

                if (item.unitState != Unit.UnitState.NeedCollect)
                    continue;

                if (item != null && item.outSid == target)
                {
                    item.OnHelp(null);
                    result = true;
                    break;
                }
            }

            return result;
        }

        private static bool findMaterialToPlant(int target, int matsid)
        {
            bool result = false;

            WindowManager.instance.ClearQueue();

            List<Unit> units = UnitsManager.instance.FindAllBySid(9);

            foreach (Unit unit in units)
            {
                FieldTile item = (FieldTile)unit;

                // The first tile in neither Product nor NeedCollect state gets OnHelp with the
                // material, in the same JSON form as findOnIlands and with isHard False.
                if (item.unitState == Unit.UnitState.Product || item.unitState == Unit.UnitState.NeedCollect)
                    continue;

                
                if (item != null)
                {
                    OnHelpParameter param = new OnHelpParameter();
                    param.QuestID = "";
                    param.jsonData = LitJson.JsonMapper.ToObject("{\"target\" : [" + matsid.ToString() + "], \"isHard\":\"" + (false).ToString() + "\"}");

                    item.OnHelp(param);
                    result = true;
                    break;
                }
            }

            // When no such tile exists, the first tile in NeedCollect state gets OnHelp(null)
            // instead.
            if (!result)
            {
                foreach (Unit unit in units)
                {
                    FieldTile item = (FieldTile)unit;

                    if (item.unitState != Unit.UnitState.NeedCollect)
                        continue;


                    if (item != null)
                    {
                        item.OnHelp(null);
                        result = true;
                        break;
                    }
                }
            }

            return result;
        }
    }
}
