/*
 * Builds Hashtable parameters for common dialogs and puts the matching windows into
 * WindowManager's queue. Most methods fill keys such as title, message, view or section from
 * Lang.localeDictionary, then call AddWindowToQueue with a priority. Some methods first check
 * IsWindowOpen or IsWindowInQueue so the same window is not added twice.
 * OpenSimpleAndPurchaseWindows chains OpenSimpleWindow with stock highlighting, then hands
 * purchase parameters to SimpleWindow.instance. Game data comes from GameData models; zone and
 * sale lookups read WorldManager and SalesManager state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WindowManagerHelper {
    private GameDataModel.StorageDataModel _gameData;
    /// <summary>
    /// Loaded on first read and cached after that.
    /// </summary>
    private GameDataModel.StorageDataModel gameData {
        get {
            if (_gameData == null)
                _gameData = GameData.GetModel<GameDataModel.StorageDataModel>();
            return _gameData;
        }
    }

    public const int NOT_OPEN_CONFIRM_5 = 1000;

    /// <summary>
    /// If the caller supplies a table, the first switch is skipped and the table is used as given.
    /// Only COINS and GEMS still add currency and section to it.
    /// </summary>
    public void OpenPurchaseWindow(int sid, WindowPriority priority = WindowPriority.Normal, System.Collections.Hashtable table = null)
    {
        if(table == null)
        {
            table = new System.Collections.Hashtable();
            // Builds a default table for a resource. ENERGY and PERMISSION_BUY_FIRE_TOWER return
            // early and never reach the second switch.
            switch (sid)
            {
                case Stock.Worker:
                    table.Add("view", "workers");
                    table.Add("title", Lang.localeDictionary["flash:1382952379828"]);
                    table.Add("message", Lang.localeDictionary["flash:1382952380030"]);
                    break;

                case Stock.WorkersEnergy:
                    table.Add("view", "food");
                    table.Add("title", Lang.GetTitle(6));
                    table.Add("message", Lang.localeDictionary["flash:1382952380030"]);
                    break;

                case Stock.ENERGY:
                    // Opens the super bank on its energy tab unless it is already open. It always
                    // uses Normal priority, whatever priority was passed in.
                    if (!WindowManager.instance.IsWindowOpen(WindowUtility.superBankWindow))
                    {
                        table.Add("section", SuperBank.BankTabsList.Energy);
                        WindowManager.instance.AddWindowToQueue(WindowUtility.superBankWindow, WindowPriority.Normal, table);
                    }

                    return;

                case Stock.GUEST_ACTIONS:
                    table.Add("view", "GuestEnergyGolden");
                    table.Add("title", Lang.GetTitle(5));
                    table.Add("message", Lang.localeDictionary["flash:1382952379907"]);
                    break;

                case Stock.WATER:
                    table.Add("view", "bucket");
                    table.Add("title", Lang.GetTitle(148));
                    table.Add("message", Lang.localeDictionary["flash:1477932332732"]);
                    break;

                case Stock.MANURE:
                    table.Add("view", "fertilizer");
                    table.Add("title", Lang.GetTitle(259));
                    table.Add("message", Lang.localeDictionary["flash:1477932332732"]);
                    break;

                case Stock.PERMISSION_BUY_FIRE_TOWER:
                    // Clears the queue and passes the sid to FindUtil instead of opening a
                    // purchase window.
                    WindowManager.instance.ClearQueue();
                    Others.FindUtil.Find(sid);
                    return;
                default:
                    // Any other sid is looked up as a material. Its Preview and Title keys become
                    // view and title, and no message is added.
                    GameDataModel.MaterialsData mat = GameData.GetModel<GameDataModel.MaterialsDataModel>().GetMaterial(sid);
                    table.Add("view", Lang.localeDictionary[mat.Preview]);
                    table.Add("title", Lang.localeDictionary[mat.Title]);
                    break;
            }
        }

        // Runs for both supplied and built tables. COINS and GEMS clear the whole queue and open
        // the bank tab with currency Coins or Gems. Every other sid queues the purchase window
        // only if one is not already queued.
        switch (sid)
        {
            case Stock.COINS:
            case Stock.GEMS:
                string currency = sid == Stock.COINS ? "Coins" : "Gems";
                table.Add("currency", currency);
                table.Add("section", SuperBank.BankTabsList.Bank);
                WindowManager.instance.ClearQueue();
                WindowManager.instance.AddWindowToQueue(WindowUtility.superBankWindow, priority, table);
                break;
            default:
                if(!WindowManager.instance.IsWindowInQueue(WindowUtility.purchaseWindow))
                {
                    WindowManager.instance.AddWindowToQueue(WindowUtility.purchaseWindow, priority, table);
                }
                break;
        }
    }

    public void OpenSimpleWindow(int sid = 0, WindowPriority priority = WindowPriority.Normal, System.Collections.Hashtable table = null, SimpleWindowType windowType = SimpleWindowType.Default) {
        // Returns at once if a simple window is already queued. The first request wins, and later
        // ones are dropped even when they carry a table.
        if (WindowManager.instance.IsWindowInQueue(WindowUtility.simpleWindow))
            return;
        if (table == null) {
            // Sets the default title first. Branches that need a different title clear the table
            // and fill it again.
            table = new System.Collections.Hashtable { { "title", Lang.localeDictionary["flash:1494509097677"] } };
            // Fixed numeric sids map straight to set messages, and these cases ignore windowType.
            switch (sid) {
                case 7:
                    table.Add("message", Lang.localeDictionary["flash:1477932834197"]);
                    break;
                case 6:
                    table.Add("message", Lang.localeDictionary["flash:1477932856873"]);
                    break;
                case 4:
                    table.Add("message", Lang.localeDictionary["storage:4:description"]);
                    break;
                case 2:
                    table.Add("message", Lang.localeDictionary["flash:1382952379746"]);
                    break;
                case 3:
                    table.Add("message", Lang.localeDictionary["flash:1382952379749"]);
                    break;
                case 5:
                    table.Add("message", Lang.localeDictionary["flash:1382952379907"]);
                    break;
                case 148:
                    table.Add("message", Lang.localeDictionary["flash:1477932332732"]);
                    break;
                default:
                    // With the Default type, the message adds the storage item's Title when the
                    // sid is in storage; otherwise it is the generic text alone.
                    if (windowType == SimpleWindowType.Default) {
                        if (GameData.GetModel<GameDataModel.StorageDataModel>().Contains(sid)) {
                            table.Add("message",
                                Lang.localeDictionary["flash:1477932342555"] + " " +
                                GameData.GetModel<GameDataModel.StorageDataModel>().GetData(sid).Title);
                        } else {
                            table.Add("message", Lang.localeDictionary["flash:1477932342555"]);
                        }
                    } else {
                        // Other types choose their texts by windowType. Types that keep the
                        // default title only add a message; the rest clear the table first.
                        GameDataModel.StorageDataModel storage = GameData.GetModel<GameDataModel.StorageDataModel>();
                        switch (windowType) {
                            case SimpleWindowType.BirdsHelp:
                                table.Clear();
                                table.Add("title", Lang.localeDictionary["flash:1404809873565"]);
                                table.Add("message", Lang.localeDictionary["quests:353:missions:1:description"]);
                                break;
                            case SimpleWindowType.Territory:
                                table.Add("message", Lang.localeDictionary["flash:1382952379745"]);
                                break;
                            case SimpleWindowType.LevelCraft:
                            case SimpleWindowType.LevelPlant:
                                table.Clear();
                                table.Add("title", Lang.localeDictionary["flash:1477577124581"]);
                                table.Add("message",
                                    windowType == SimpleWindowType.LevelCraft
                                        ? Lang.localeDictionary["flash:1477577350619"]
                                        : Lang.localeDictionary["flash:1477577134068"]);
                                // The income sprite is set only for sids found in storage, with
                                // the sid used as the sprite name.
                                if (storage.Contains(sid)) {
                                    table.Add("incomeSprite", sid.ToString());
                                }

                                break;
                            case SimpleWindowType.Gift:
                                table.Clear();
                                table.Add("title", Lang.localeDictionary["flash:1478015738627"]);
                                table.Add("message", Lang.localeDictionary["flash:1478015746994"]);
                                break;
                            case SimpleWindowType.Stock:
                                table.Add("message", Lang.localeDictionary["flash:1478013075052"]);
                                break;
                            case SimpleWindowType.Shop:
                                table.Clear();
                                table.Add("title", Lang.localeDictionary["flash:1382952379765"]);
                                table.Add("message", Lang.localeDictionary["flash:1382952379970"]);
                                // Shop adds the sprite without checking storage.
                                table.Add("incomeSprite", sid.ToString());
                                break;
                            case SimpleWindowType.Update:
                                table.Clear();
                                table.Add("title", Lang.localeDictionary["flash:1478015738627"]);
                                table.Add("message", Lang.localeDictionary["flash:1476959403791"]);
                                break;
                            case SimpleWindowType.WindowError:
                                table.Add("message", Lang.localeDictionary["flash:1482768979666"]);
                                break;
                            case SimpleWindowType.ClearCache:
                                table.Clear();
                                table.Add("title", Lang.localeDictionary["flash:1478015738627"]);
                                table.Add("message", Lang.localeDictionary["flash:1482426293195"]);
                                break;
                            case SimpleWindowType.Reload:
                                table.Clear();
                                table.Add("title", Lang.localeDictionary["flash:1478015738627"]);
                                table.Add("message", Lang.localeDictionary["flash:1482426349314"]);
                                break;
                            case SimpleWindowType.MessageCallback:
                                table.Clear();
                                table.Add("title", Lang.localeDictionary["flash:1478015738627"]);
                                table.Add("message", Lang.localeDictionary["flash:1484123078428"]);
                                break;
                            case SimpleWindowType.MessageDelay:
                                table.Add("message", Lang.localeDictionary["flash:1484125452692"]);
                                break;
                            case SimpleWindowType.WrongMail:
                                table.Add("message", Lang.localeDictionary["flash:1484125322612"]);
                                break;
                            case SimpleWindowType.InventoryIsFull:
                                table.Add("message", Lang.localeDictionary["flash:1484153386071"]);
                                break;
                            case SimpleWindowType.Error:
                                table.Clear();
                                table.Add("title", Lang.localeDictionary["flash:1478015738627"]);
                                table.Add("message", Lang.localeDictionary["flash:1484122989406"]);
                                break;
                            case SimpleWindowType.NotFound:
                                table.Clear();
                                table.Add("title", Lang.localeDictionary["flash:1478015738627"]);
                                table.Add("message", Lang.localeDictionary["flash:1507732688227"]);
                                break;
                            case SimpleWindowType.Singledecor:
                                table.Clear();
                                // Uses the storage item's Title as the localization key for the
                                // title.
                                table.Add("title", Lang.localeDictionary[GameData.GetModel<GameDataModel.StorageDataModel>().GetData(sid).Title]);
                                table.Add("message", Lang.localeDictionary["flash:1517220777051"]);
                                table.Add("incomeSprite", sid.ToString());
                                break;
                        }
                    }

                    break;
            }
        }

        // The window is queued even when no case added a message, for example with a non-default
        // windowType that has no case above.
        WindowManager.instance.AddWindowToQueue(WindowUtility.simpleWindow, priority, table);
    }

    public void OpenSimpleAndPurchaseWindows(int sid = 0, WindowPriority simplePriority = WindowPriority.Count) {
        // WindowPriority.Count tells the method to choose the priority itself. It picks Normal on
        // an empty queue, OverOtherWindows for sids 2 and 3, and High otherwise; for example, sid
        // 7 with a non-empty queue gets High.
        if (simplePriority == WindowPriority.Count) {
            if (WindowManager.instance.IsQueueEmpty()) {
                simplePriority = WindowPriority.Normal;
            } else if (sid != 2 && sid != 3) {
                simplePriority = WindowPriority.High;
            } else {
                simplePriority = WindowPriority.OverOtherWindows;
            }
        }

        // Stays OverOtherWindows unless a producer material is found in stock; then it drops to
        // High.
        WindowPriority purchasePriority = WindowPriority.OverOtherWindows;
        OpenSimpleWindow(sid, simplePriority);
        List<int> productors = new List<int>();
        if(GameData.GetModel<GameDataModel.MaterialProductorsDataModels>().Contains(sid))
            productors = GameData.GetModel<GameDataModel.MaterialProductorsDataModels>().GetMaterialProductors(sid).Productors;
        // For each producer of this sid that CheckMaterial accepts, the stock window is queued at
        // High if it is not open, and that item is highlighted. Several matches highlight several
        // items.
        foreach (int sidProductor in productors) {
            if (Stock.instance.CheckMaterial(sidProductor)) {
                if (!WindowManager.instance.IsWindowOpen(WindowUtility.stockWindow)) {
                    WindowManager.instance.AddWindowToQueue(WindowUtility.stockWindow, WindowPriority.High);
                }
                StockWindow stockWindow = WindowManager.instance.GetWindow<StockWindow>(WindowUtility.stockWindow);
                stockWindow.HighlightItem(sidProductor, GameDataType.All);
                purchasePriority = WindowPriority.High;
            }
        } 

        // Gives the sid and the chosen priority to the simple window through
        // SetPurchaseActionParams.
        SimpleWindow.instance.SetPurchaseActionParams(sid, purchasePriority);
    }

    public void OpenConfirmWindow(int sid = 3, int count = 1, ConfirmWindow.ConfirmWindowDelegate confirmDelegate = null) {
        // The delegate goes into the table under the delegate key and may be null. The window is
        // queued over all other windows.
        Hashtable table = new System.Collections.Hashtable { { "sid", sid }, { "count", count }, { "delegate", confirmDelegate } };
        WindowManager.instance.AddWindowToQueue(WindowUtility.confirmWindow, WindowPriority.OverOtherWindows, table);
    }

    public void OpenSpeedWindow(int startTime, int finishTime)
    {
        Hashtable table = new System.Collections.Hashtable { { "startTime", startTime }, { "finishTime", finishTime } };
        WindowManager.instance.AddWindowToQueue(WindowUtility.speedWindow, WindowPriority.Normal, table);
    }
    /// <summary>
    /// Uses the same table as OpenSpeedWindow, sent to the extended speed window.
    /// </summary>
    public void OpenSpeedWindowExtended(int startTime, int finishTime)
    {
        Hashtable table = new System.Collections.Hashtable { { "startTime", startTime }, { "finishTime", finishTime } };
        WindowManager.instance.AddWindowToQueue(WindowUtility.speedWindowExtended, WindowPriority.Normal, table);
    }

    public void CreateHoldWindow(string title, string message, HoldWindow.closeDelegate del, int sid = 0)
    {
        // The hold window gets a single OK button, with the sid as its sprite id. After queueing,
        // the window is fetched and combined with del.
        ButtonHoldWindow[] buttonHolds = new[] { new ButtonHoldWindow(Lang.localeDictionary["flash:1382952380242"], SimpleArgs.button.OK) };
        Hashtable table = new System.Collections.Hashtable()
        {
            { "title", title },
            { "message", message },
            { "buttons", buttonHolds },
            { "spriteId", sid.ToString() }
        };
        WindowManager.instance.AddWindowToQueue(WindowUtility.holdWindow, WindowPriority.Normal, table);

        HoldWindow holdWindow = WindowManager.instance.GetWindow(WindowUtility.holdWindow) as HoldWindow;
        holdWindow += del;
    }

    public void OpenBankWindowFull(string currency)
    {
        // Unlike the COINS and GEMS path in OpenPurchaseWindow, this does not clear the queue and
        // puts the bank over other windows.
        Hashtable table = new Hashtable() { { "currency", currency } };
        table.Add("section", SuperBank.BankTabsList.Bank);
        WindowManager.instance.AddWindowToQueue(WindowUtility.superBankWindow, WindowPriority.OverOtherWindows, table);
    }

    public void OpenZoneWindow(int clickedZoneSid) {
        GameDataModel.ZonesData zone = GameData.GetModel<GameDataModel.ZonesDataModel>().GetZone(clickedZoneSid);
        // The first required key that is a known zone but missing from WorldManager.zonesData
        // stops the method. It shows a simple window titled with the clicked zone instead.
        foreach (KeyValuePair<int, int> pair in zone.require) {
            if (GameData.GetModel<GameDataModel.ZonesDataModel>().Contains(pair.Key)) {
                if (!WorldManager.instance.zonesData.ContainsKey(pair.Key)) {
                    string playerRegion = zone.Title;
                    Hashtable table = new System.Collections.Hashtable() {
                        {"title", playerRegion},
                        {"message", Lang.localeDictionary["flash:1382952380332"]}
                    };
                    WindowManager.instance.AddWindowToQueue(WindowUtility.simpleWindow, WindowPriority.Normal, table);
                    return;
                }
            }
        }

        // Reached only when no requirement blocks; the zone sid is passed as a string.
        Hashtable tablInfo = new System.Collections.Hashtable() {{"zoneSid", clickedZoneSid.ToString()}};
        WindowManager.instance.AddWindowToQueue(WindowUtility.openZoneWindow, WindowPriority.Normal, tablInfo);
    }

    /// <summary>
    /// Sends a sale to a window by its sid. Building sales close any open promo window and open the
    /// building sale window. Premium promos get their own window. All other sales update or open
    /// the promo window.
    /// </summary>
    public void OpenActionWindow(string actionId) {
        SalesItem saleItem = SalesManager.Instance._actionsArchive[actionId];
        Hashtable table = new Hashtable { { "saleId", saleItem.sid } };
        if (SalesManager.Instance.sidsForBuildingActions.Contains(saleItem.sid)) {
            if (WindowManager.instance.IsWindowOpen(WindowUtility.promoWindow))
                WindowManager.instance.GetWindow(WindowUtility.promoWindow).CloseWindow(false);
            WindowManager.instance.AddWindowToQueue(WindowUtility.buildingSaleWindow, WindowPriority.High, table);
            return;
        }

        if (SalesManager.Instance.GetPromo(saleItem.sid).type == ActionType.Premium) {
            WindowManager.instance.AddWindowToQueue(WindowUtility.premiumSaleWindow, WindowPriority.High, new Hashtable { { "promoId", saleItem.sid }, { "type", saleItem.type } });
            return;
        }

        PromoWindow promoWindow = WindowManager.instance.GetWindow(WindowUtility.promoWindow) as PromoWindow;
        // With a non-empty queue, nothing is queued. Unless canOpenScale is false, the existing
        // promo window is refreshed in place and its temporary sale objects are reset to scale
        // one.
        if (WindowManager.instance.WindowsQueue.Count > 0) {
            if (!promoWindow.canOpenScale)
                return;
            promoWindow.UpdateWindow(saleItem.sid);
            foreach (GameObject tempSale in promoWindow.tempSales) {
                if (tempSale != null) tempSale.transform.localScale = Vector3.one;
            }

            return;
        }
        // actionType is added only on this path, after all the early returns.
        table.Add("actionType", saleItem.type);
        WindowManager.instance.AddWindowToQueue(WindowUtility.promoWindow, WindowPriority.Normal, table);
    }
}
