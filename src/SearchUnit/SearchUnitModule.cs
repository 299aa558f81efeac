/*
 * Finds the map unit that a quest-help request should point at, and otherwise opens a matching
 * window. HelpSwitcher turns a numeric find code into territory, zone or unit, shop, ship or
 * collection help. UnitHelp collects candidate sids and first tries an open resource. It then
 * calls FindUnitFromHelp and either highlights the unit it found or falls back to a shop window.
 * ChooseUnitBySids applies ordered filter criteria to a list of sids, optionally calling a
 * per-criterion delegate. OpenShopWindow and GoToShop share shopItemSid and pair a subscription to
 * SimpleWindow.CloseSimpleEvent with its removal.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SearchUnit;
using GameDataModel;

namespace SearchUnit
{
    public class SearchUnitModule
    {
        #region Singleton
        /// <summary>
        /// The explicit static constructor keeps the type from being marked beforefieldinit, so the
        /// single instance is created on first access to the type.
        /// </summary>
        static readonly SearchUnitModule instance = new SearchUnitModule();
        static SearchUnitModule() {}
        SearchUnitModule() {}
        public static SearchUnitModule Instance { get { return instance; } }
        #endregion

        /// <summary>
        /// Filter criteria for CheckUnit; NULL (through the default branch) and UNFINISHED never
        /// match.
        /// </summary>
        public enum findUnitEnum
        {
            NULL,
            FREE,
            COLLECTED,
            BUSY,
            BLOCKED,
            UNFINISHED,
            UNIT_LVL_NOT_ZERO,
            UNIT_LVL_ZERO,
        }

        /// <summary>
        /// One search step: argEnum is the main criterion, every entry in addArg must also pass,
        /// and del, if set, receives the sid of the unit that matched.
        /// </summary>
        public class findUnitArg
        {
            public findUnitEnum argEnum;
            public findUnitEnum[] addArg;
            public argDelegate del;

            public findUnitArg(){}

            public override string ToString()
            {
                string str = "argEnum:" + argEnum.ToString();

                if (del != null)
                    str = str + " del:" + del.ToString();
                else
                    str += " del:null";

                return str;
            }
        }

        public delegate void argDelegate(int sid = 0);

        /// <summary>
        /// Written by OpenShopWindow and read later by GoToShopEvent, which runs when the simple
        /// window closes.
        /// </summary>
        private int shopItemSid = 0;

        /// <summary>
        /// A unit still in the Initializing state fails every criterion.
        /// </summary>
        private bool CheckForErrors(Unit unit)
        {
            if (unit.unitState == Unit.UnitState.Initializing)
            {
                return false;
            }

            return true;
        }

        private bool CheckUnit(Unit unit, Replace rep, findUnitEnum sid, string targetSid = "")
        {
            if (CheckForErrors(unit) == false)
            {
                return false;
            }

            switch (sid)
            {
                case findUnitEnum.FREE:
                    return CheckForFree(unit);
                case findUnitEnum.COLLECTED:
                    // COLLECTED and BUSY also require an unblocked Replace. BLOCKED matches only
                    // blocked units, and the two level criteria ignore blocking.
                    return unit.unitState == Unit.UnitState.NeedCollect && rep.isBlocked == false;
                case findUnitEnum.BUSY:
                    return unit.unitState == Unit.UnitState.Product && rep.isBlocked == false;
                case findUnitEnum.BLOCKED:
                    return rep.isBlocked == true;
                case findUnitEnum.UNIT_LVL_NOT_ZERO:
                    // This compares against openProductLevel, not zero: a unit at level 2 with
                    // openProductLevel 3 fails.
                    return unit.unitLevel >= unit.openProductLevel;
                case findUnitEnum.UNIT_LVL_ZERO:
                    return unit.unitLevel == 0;
                case findUnitEnum.UNFINISHED:
                    return false;
                default:
                    return false;
            }
        }

        //Проверка на объект класса Unit - свободный или нет.
        private static bool CheckForFree(Unit unit)
        {
            // Here the Replace is read through unit.replace, not through the component that
            // CheckUnit received.
            return unit.unitState == Unit.UnitState.None && unit.replace.isBlocked == false;
        }

        /// <summary>
        /// Walks every unit with this sid in the manager's list order and returns the first one
        /// that has a Replace component and passes arg plus each addArg. Units without a Replace
        /// are skipped, and a null list or no match gives null.
        /// </summary>
        private Unit UniversalFindUnit(int sid, findUnitEnum arg, findUnitEnum[] addArg, string targetSid = "")
        {
            List<Unit> list = UnitsManager.instance.FindAllBySid(sid);

            if (list != null)
            {
                for (int t = 0; t < list.Count; t++)
                {
                    Unit unit = list[t];
                    Replace rep = unit.GetComponent<Replace>();
                    if (rep)
                    {
                        bool flag = CheckUnit(unit, rep, arg, targetSid);

                        // Example: arg BUSY with addArg [UNIT_LVL_NOT_ZERO] returns only a unit
                        // that is producing, unblocked and at or above openProductLevel. The extra
                        // checks run only after the main criterion has passed.
                        if ((addArg != null) && (addArg.Length > 0))
                        {
                            if(flag)
                            {
                                for(int i=0; i<addArg.Length; i++)
                                {
                                    flag = CheckUnit(unit, rep, addArg[i], targetSid);
                                    if (!flag)
                                        break;
                                }

                                if (flag)
                                   return unit;
                            }
                        }
                        else
                        {
                            if (flag)
                                return unit;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The sids are tried in order, so an earlier sid wins even when a later one also has a
        /// matching unit.
        /// </summary>
        private Unit StartCycle(List<int> sids, findUnitEnum arg, findUnitEnum[] addArg, string targetSid = "")
        {
            foreach (int sid in sids)
            {
                Unit unit = UniversalFindUnit(sid, arg, addArg, targetSid);
                if (unit)
                {
                    return unit;
                }
            }

            return null;
        }

        public class UnitSearchResult
        {
            public Unit unit;
            public bool delegateCalled;

            public UnitSearchResult()
            {
                unit = null;
                delegateCalled = false;
            }
        }

        /// <summary>
        /// The criteria form the outer loop and the sids the inner one. With args [COLLECTED, FREE]
        /// and sids [10, 20], a collectable unit of sid 20 beats a free unit of sid 10. A delegate
        /// fires only for the criterion that matched, just before returning. When nothing matches,
        /// the result holds whatever FindBySid finds for sids[0], and delegateCalled stays false,
        /// so sids must not be empty.
        /// </summary>
        public UnitSearchResult ChooseUnitBySids(List<int> sids, findUnitArg[] args, string targetSid = "")
        {
            UnitSearchResult result = new UnitSearchResult();

            Unit unit = null;

            for (int i = 0; i < args.Length; i++)
            {
                unit = StartCycle(sids, args[i].argEnum, args[i].addArg, targetSid);

                if (unit && args[i].del != null)
                {
                    int theSid = unit.sid;
                    args[i].del(theSid);
                    result.delegateCalled = true;
                }

                if (unit)
                {
                    result.unit = unit;
                    return result;
                }
            }

            // если из этих объектов есть на карте
            unit = UnitsManager.instance.FindBySid(sids[0], false, false);
            result.unit = unit;
            return result;
        }

        public UnitSearchResult FindUnitFromHelp(
            List<int> sids, 
            bool needCollect = false, 
            string matSid = "", 
            string targetSid = "", 
            OnHelpParameterNew helpParam = null)
        {
            UnitSearchResult searchResult = null;

            foreach (int sid in sids)
            {
                Unit unit = UnitsManager.instance.FindBySid(sid, false, false);

                if (unit != null)
                {
                    // For a field tile, every unit sharing its sid is cast to FieldTile in the
                    // loops below, so those units must all be FieldTile instances.
                    if (unit as FieldTile)
                    {
                        searchResult = null;

                        List<Unit> listUnits = UnitsManager.instance.FindAllBySid(unit.sid);

                        foreach (FieldTile tile in listUnits)
                        {
                            // A non-empty matSid must parse as an int; an empty one skips this
                            // check. A tile already producing the material is preferred.
                            if (!string.IsNullOrEmpty(matSid) && tile.outSid == int.Parse(matSid))
                            {
                                searchResult = new UnitSearchResult();
                                searchResult.unit = tile;
                                return searchResult;
                            }
                        }

                        foreach (FieldTile tile in listUnits)
                        {
                            // This runs only when no tile matched matSid; if no tile has outSid 0
                            // either, the search moves on to the next sid.
                            if (tile.outSid == 0)
                            {
                                searchResult = new UnitSearchResult();
                                searchResult.unit = tile;
                                return searchResult;
                            }
                        }
                    }
                    else
                    {
                        // A non-tile unit ends the search at once: the unit's own FindUnit gets
                        // the whole sid list, and its result is returned unchanged.
                        searchResult = unit.FindUnit(sids, needCollect, targetSid);
                        return searchResult;
                    }
                }
            }

            // Reached only when no sid had a unit, or when every field-tile sid failed both tile
            // checks.
            return new UnitSearchResult() { delegateCalled = false, unit = null };
        }

        private void checkShipHelp(MissionItem item, string eventStr)
        {
            // "load" calls helpShip(true) and "unload" calls helpShip(false); any other string
            // falls through to helpStock.
            if (eventStr == "load" || eventStr == "unload")
            {
                bool load = eventStr == "load" ? true : false;
                item.helpShip(load);
            }
            else
            {
                item.helpStock();
            }
        }

        private void checkZoneEvent(MissionItem item, string eventStr, int zeroTween, string controller)
        {
            int qId = item.questId;

            if (eventStr == "zone")
            {
                // For the three listed quest ids, the territory help window is queued instead of
                // zone highlighting.
                if (qId == 369 || qId == 760 || qId == 771)
                {
                    WindowManager.instance.AddWindowToQueue(WindowUtility.territoryHelpWindow, WindowPriority.Normal, null);
                }
                else
                {
                    ZoneHelp(zeroTween);
                }
            }
            else
            {
                UnitHelp(item, eventStr, zeroTween, string.Empty, controller);
            }
        }

        private int GetZeroTweenSid(MissionItem item)
        {
            int zeroSid = 0;

            // Yields the first tween sid, or 0 when the item is null or has no tween sids.
            if (item != null && item.tweenUnitSid.Count >= 1)
            {
                zeroSid = item.tweenUnitSid[0];
            }

            return zeroSid;
        }

        private void openHelpWindow(string window)
        {
            WindowManager.instance.AddWindowToQueue(window, WindowPriority.Normal, null);
        }

        /// <summary>
        /// Find codes: 0 is territory actions, 1 is zone or unit help, 2 is the shop at the first
        /// tween sid, 3 is ship or stock help and 4 is the collection tab of the rating window. 5
        /// and any other value do nothing.
        /// </summary>
        public void HelpSwitcher(MissionItem item, string eventStr, int find, string controller)
        {
            int zeroTween = GetZeroTweenSid(item);

            switch (find)
            {
                case 0:
                    findTerritory(eventStr, zeroTween, item.questId);
                    break;
                case 1:
                    checkZoneEvent(item, eventStr, zeroTween, controller);
                    break;
                case 2:
                    GoToShop(zeroTween);
                    break;
                case 3:
                    checkShipHelp(item, eventStr);
                    break;
                case 4:
                    Hashtable arg = new Hashtable();
                    arg.Add("section", SuperBank.BankTabsList.CollectionWindow);
                    WindowManager.instance.AddWindowToQueue(WindowUtility.superRatingWindow, WindowPriority.Normal, arg);
                    break;
                case 5:
                    break;
            }
        }

        #region Вспомогательные методы

        /// <summary>
        /// Opens the simple shop window for sid. For a nonzero sid whose storage data is visible,
        /// it also subscribes GoToShopEvent, so that closing that window opens the bank shop for
        /// the same sid.
        /// </summary>
        public void OpenShopWindow(int sid = 0)
        {
            shopItemSid = sid;
            //Фикс, диалог не открывается сразу же после открытия магазина.
            WindowManager.instance.helper.OpenSimpleWindow(sid, WindowPriority.Normal, null, SimpleWindowType.Shop);
            if (shopItemSid != 0)
            {
                StorageData storageData = GameData.GetModel<StorageDataModel>().GetData(shopItemSid);
                bool isDataVisible = storageData.Visible;
                if (isDataVisible)
                {
                    SimpleWindow.CloseSimpleEvent += GoToShopEvent;
                }
            }
        }

        public void GoToShopEvent()
        {
            GoToShop(shopItemSid);
        }

        /// <summary>
        /// Closes an open quest window first so the bank window is not queued behind it. The
        /// unsubscribe at the end makes an OpenShopWindow subscription fire only once.
        /// </summary>
        public void GoToShop(int sid = 0)
        {
            if (WindowManager.instance.IsWindowOpen(WindowUtility.questWindow))
            {
                WindowManager.instance.GetWindow(WindowUtility.questWindow).CloseWindow(false);
            }

            ShopItemType itemType = Helper.CategoryShopItem(sid);

            Hashtable arg = new Hashtable();
            arg.Add("section", SuperBank.BankTabsList.Shop);
            // Highlight arguments are added only for categories other than Invisible; otherwise
            // the shop tab opens without a highlight.
            if (itemType != ShopItemType.Invisible)
            {
                arg.Add("highlightSid", sid);
                arg.Add("highlightType", itemType);
            }
            WindowManager.instance.AddWindowToQueue(WindowUtility.superBankWindow, WindowPriority.Normal, arg);
            SimpleWindow.CloseSimpleEvent -= GoToShopEvent;
        }

        private void BirdsHelp()
        {
            WindowManager.instance.helper.OpenSimpleWindow(0, WindowPriority.Normal, null, SimpleWindowType.BirdsHelp);
        }

        /// <summary>
        /// Clears the whole window queue, then queues either the login notice or the no-internet
        /// window at high priority, depending on the quick connectivity check.
        /// </summary>
        private void OpenFacebookChecked()
        {
            WindowManager.instance.ClearQueue();
            if (NetworkManager.checkInternetQuick())
            {
                var arg = new Hashtable()
                {
                    {"needParticles", true},
                    { "needCheckBox", false}
                };

                WindowManager.instance.AddWindowToQueue(WindowUtility.loginNoticeWindow, WindowPriority.High, arg);
            }
            else
            {
                WindowManager.instance.AddWindowToQueue(WindowUtility.noInternetWindow, WindowPriority.High, null);
            }

        }

        /// <summary>
        /// Follows the same clear-then-check pattern as OpenFacebookChecked, with the rate window
        /// in place of the login notice.
        /// </summary>
        private void OpenRateChecked()
        {
            WindowManager.instance.ClearQueue();
            if (NetworkManager.checkInternetQuick())
            {
                var arg = new Hashtable()
                {
                    {"needParticles", true},
                    { "needCheckBox", false}
                };

                WindowManager.instance.AddWindowToQueue(WindowUtility.rateWindow, WindowPriority.High, arg);
            }
            else
            {
                WindowManager.instance.AddWindowToQueue(WindowUtility.noInternetWindow, WindowPriority.High, null);
            }

        }

        public void findTerritory(string eventStr, int sidZero, int questId)
        {
            // This quest short-circuits before eventStr is read, whatever its value.
            if (questId == 1175) // lighthouse over dock
            {
                TopPanelBridge.UIPanel.HomeButtonLightning(true);
                return;
            }

            // Any eventStr not listed here does nothing.
            switch (eventStr)
            {
                case "light":
                    BirdsHelp();
                    break;
                case "guestkick":
                case "visit":
                    FriendsPresenterNew.OnHelp();
                    break;
                case "state":
                    TerritoryHelp(sidZero);
                    break;
            }
        }

        private void HighLightTravel(int sid)
        {
            Hashtable arg = new Hashtable();
            // The sid string serves as both the highlight key and the title.
            arg.Add("highlight", sid.ToString());
            arg.Add("title", sid.ToString());
            WindowManager.instance.AddWindowToQueue(WindowUtility.travelWindow, WindowPriority.Normal, arg);
        }

        private void TerritoryHelp(int sid)
        {
            // Sid 150 is ignored and opens no travel window.
            if (sid == 150)
            {
                return;
            }
            HighLightTravel(sid);
        }

        /// <summary>
        /// Looks up the zone's land and passes both the zone id and that land to OnHelp on every
        /// island.
        /// </summary>
        private void ZoneHelp(int zone_id)
        {
            ZonesData zone = GameData.GetModel<ZonesDataModel>().GetZone(zone_id);
            int land_zone = zone.land;

            foreach (Island island in UserController.instance.Islands)
            {
                island.OnHelp(zone_id, land_zone);
            }
        }

        /// <summary>
        /// The first sid with an open resource wins. That resource is expected to carry a Resource
        /// component; it is brought under everything else, made the picked unit and given OnHelp.
        /// The true result stops UnitHelp from searching further.
        /// </summary>
        private bool GetResource(List<int> sids)
        {
            bool result = false;
            Unit unit = null;

            foreach (int sid in sids)
            {
                unit = App.instance.GetOpenResource(sid);
                if (unit != null)
                {
                    Resource resrc = unit.GetComponent<Resource>();
                    resrc.UnderAll();

                    result = true;
                    RaycastThrow.Instance.pickedUnit = unit.gameObject;
                    unit.OnHelp();
                    break;
                }
            }

            return result;
        }

        //return -1 если first место ближе, 1 - если second и 0 если ровное 
        public static int CompareResourceHelp(Unit first, Unit second)
        {
            Vector2Int c = RaycastSingle.GetPositionInGrid(true);

            Replace firstReplace = first.replace;
            if (firstReplace == null)
            {
                return 0;
            }

            Replace secondReplace = second.replace;
            if (secondReplace == null)
            {

                return 0;
            }
            Vector2 firstPos = firstReplace.positionInGrid;
            Vector2 secondPos = secondReplace.positionInGrid;
            float x1 = c.x - firstPos.x;
            float y1 = c.y - firstPos.y;

            float x2 = c.x - secondPos.x;
            float y2 = c.y - secondPos.y;
            float dist1 = Mathf.Sqrt((x1 * x1) + (y1 * y1));
            float dist2 = Mathf.Sqrt((x2 * x2) + (y2 * y2));

            //сравниваем по дистанции и возвращаем результат.
            if (dist1 < dist2)
            {
                return -1;
            }
            return dist1 > dist2 ? 1 : 0;
        }

        private List<int> getMaterialsSids(MissionItem item, string sid = "")
        {
            // With an item present, its tweenUnitSid list is returned as is and sid is ignored.
            if (item != null)
            {
                return item.tweenUnitSid;
            }

            // Without an item, sid must parse as an int, since int.Parse throws on empty or
            // non-numeric text. An unknown material gives null.
            if (GameData.GetModel<MaterialProductorsDataModels>().Contains(int.Parse(sid)))
            {
                List<int> sids = GameData.GetModel<MaterialProductorsDataModels>().GetMaterialProductors(int.Parse(sid)).Productors;
                List<int> tweenUnitSid = new List<int>();
                foreach (int productorSid in sids)
                {
                    tweenUnitSid.Add(productorSid);
                }
                return tweenUnitSid;
            }

            return null;
        }

        /// <summary>
        /// Tries, in order, an open resource, collection material and then a unit search, stopping
        /// at the first that succeeds. Either item or a numeric sid must be supplied for
        /// getMaterialsSids.
        /// </summary>
        public void UnitHelp(MissionItem item, string eventStr = "", int zeroTween = 0, string sid = "", string _controller = "")
        {
            List<int> tweenUnitSid = getMaterialsSids(item, sid);
            // Example: with zeroTween 0 and sid "12", zeroTween becomes the first productor sid of
            // material 12, so the shop fallback below has a target.
            if (zeroTween == 0 && sid != string.Empty)
            {
                zeroTween = tweenUnitSid[0];
            }

            bool isResource = GetResource(tweenUnitSid);
            if (isResource)
            {
                return;
            }
            bool materialCollection = FindCollectionMaterial();
            if (materialCollection)
            {
                return;
            }

            OnHelpParameterNew onHelpParam = HelperFactory.GetHelpParameter(_controller, eventStr);

            bool needCollect = false;
            // Only the "harvest" event asks the search and the unit's OnHelp for collecting.
            if (eventStr == "harvest")
            {
                needCollect = true;
            }

            Unit searchResultUnit = null;
            UnitSearchResult unitResult = FindUnitFromHelp(tweenUnitSid, needCollect, string.Empty, string.Empty, onHelpParam);

            searchResultUnit = unitResult.unit;
            {
                // A delegate that already ran has handled the request, so no highlight or shop is
                // opened.
                if (unitResult.delegateCalled)
                {
                    return;
                }

                if (searchResultUnit != null)
                {
                    string questId = item != null ? item.missionId.ToString() : string.Empty;

                    // A blocked unit ends the request with no highlight and no shop fallback.
                    if (searchResultUnit.replace.isBlocked)
                    {
                        return;
                    }

                    RaycastThrow.Instance.pickedUnit = searchResultUnit.gameObject;
                    searchResultUnit.OnHelp(new OnHelpParameter() { QuestID = questId, Unit = searchResultUnit, Collect = needCollect });
                }
                else
                {
                    // No unit was found. Visible storage data leads straight to the bank shop with
                    // a highlight; otherwise the simple shop window opens. On that branch the data
                    // is not visible, so OpenShopWindow does not subscribe GoToShopEvent.
                    StorageData storageData = GameData.GetModel<StorageDataModel>().GetData(zeroTween);
                    bool storageDataVisible = storageData.Visible;

                    if (storageDataVisible == true)
                    {
                        GoToShop(zeroTween);
                    }
                    else
                    {
                        OpenShopWindow(zeroTween);
                    }
                }
            }
        }

        /// <summary>
        /// This always returns false, so UnitHelp always continues past this step.
        /// </summary>
        private bool FindCollectionMaterial()
        {
            bool cantFind = false;
            return cantFind;
        }
        #endregion
    }
}
