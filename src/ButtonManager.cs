/*
 * Routes panel button clicks to window openings. OpenWindow is the entry point: it takes an
 * OpenWindowFromPanel value, plays a click sound and calls the matching private opener through the
 * switch. Most openers queue a window with WindowManager, either plain or with a Hashtable whose
 * "section" key picks a tab. The rest hand the request to another manager's singleton. The
 * read-only properties at the bottom each return one fixed enum value and keep no state.
 */
using System.Collections;
using UI.Windows;
using UnityEngine;

public class ButtonManager : MonoBehaviour
{
    /// <summary>
    /// Not read or written by any method in this class.
    /// </summary>
    GameObject openWindow;
    
    /// <summary>
    /// The three purchase openers differ only in the id passed to OpenPurchaseWindow; each uses
    /// Normal priority and no callback.
    /// </summary>
    void OpenBankCoins()
    {
        WindowManager.instance.helper.OpenPurchaseWindow(2, WindowPriority.Normal, null);
    }
    
    void OpenBankGems() 
    {
        WindowManager.instance.helper.OpenPurchaseWindow(3, WindowPriority.Normal, null);
    }
    
    void OpenWorkerPurchase()
    {
        WindowManager.instance.helper.OpenPurchaseWindow(7, WindowPriority.Normal, null);
    }
    
    /// <summary>
    /// Opens the bank window already on its Energy tab through the "section" argument.
    /// </summary>
    void OpenEnergyPurchase()
    {
        var args = new Hashtable();
        args.Add("section", SuperBank.BankTabsList.Energy);
        WindowManager.instance.AddWindowToQueue(WindowUtility.superBankWindow, WindowPriority.Normal, args);
    }
    
    void SwitchFriendPanel()
    {
        InterfaceManager.instance.SwitchFriendPanel();
    }
    
    /// <summary>
    /// The section value comes from SuperBank.BankTabsList, but the window queued is the rating
    /// window, not the bank window.
    /// </summary>
    void OpenCollectionWindow()
    {
        Hashtable args;
        args = new Hashtable();
        args.Add("section", SuperBank.BankTabsList.CollectionWindow);

        WindowManager.instance.AddWindowToQueue(WindowUtility.superRatingWindow, WindowPriority.Normal, args);

    }
    
    /// <summary>
    /// Same pattern as OpenCollectionWindow, with the calendar section picked in the rating window.
    /// </summary>
    void OpenCalendar()
    {
        Hashtable args;
        args = new Hashtable();
        args.Add("section", SuperBank.BankTabsList.CalendarXWindow);

        WindowManager.instance.AddWindowToQueue(WindowUtility.superRatingWindow, WindowPriority.Normal, args);
    }
    
    void OpenMap()
    {
        WindowManager.instance.AddWindowToQueue(WindowUtility.travelWindow, WindowPriority.Normal, null);
    }
    
    /// <summary>
    /// The only opener queued with High priority; the rest use Normal.
    /// </summary>
    public void OpenCloseSettingsWindow()
    {
        WindowManager.instance.AddWindowToQueue(WindowUtility.settingsWindow, WindowPriority.High, null);
    }
    
    void OpenStock()
    {
        WindowManager.instance.AddWindowToQueue(WindowUtility.stockWindow, WindowPriority.Normal, null);
    }
    
    /// <summary>
    /// Opens the bank window already on its Shop tab.
    /// </summary>
    void OpenShop()
    {
        Hashtable args;
        args = new Hashtable();
        args.Add("section", SuperBank.BankTabsList.Shop);

		WindowManager.instance.AddWindowToQueue(WindowUtility.superBankWindow, WindowPriority.Normal, args);
    }
    
    void OpenQuestWindow()
    {
        WindowManager.instance.AddWindowToQueue(WindowUtility.questWindow, WindowPriority.Normal, null);
    }
    
    /// <summary>
    /// Public and not reached by the switch; it hands off straight to the workers controller.
    /// </summary>
    public void StopResourcesCollecting()
    {
        Workers.WorkersController.instance.StopResourcesCollecting();
    }
    
    void OpenRetentionWindow()
    {
        WindowManager.instance.AddWindowToQueue(WindowUtility.retentionWindow, WindowPriority.Normal, null);
    }

    void OpenEventShopWindow()
    {
        WindowManager.instance.AddWindowToQueue(WindowUtility.eventShopWindow, WindowPriority.Normal, null);
    }

    /// <summary>
    /// Event, mini-game and rating windows are opened by their own managers, not queued here.
    /// </summary>
    void OpenEventWindow()
    {
        GameEventManager.instance.OpenGameEventWindow();
    }

    void OpenMiniGameWindow()
    {
        MiniGameManager.instance.OpenMiniGameWindow();
    }

    void OpenGameRatingWindow()
    {
        GameRatingManager.instance.OpenWindow();
    }

    /// <summary>
    /// Passes both the section and a start tab, so the rating window opens on the prestige common
    /// top tab.
    /// </summary>
    void OpenPrestigeWindow()
    {
        Hashtable args;
        args = new Hashtable();
        args.Add("section", SuperBank.BankTabsList.PrestigeWindow);
        args.Add("startTab", UI.Windows.SuperRatingWindow.PrestigeWindow.PrestigeTab.CommonTop);

        WindowManager.instance.AddWindowToQueue(WindowUtility.superRatingWindow, WindowPriority.Normal, args);
    }

    public void OpenWindow(OpenWindowFromPanel openWindow)
    {
        // While any window waits in the queue the click is dropped, with no sound and no opening,
        // so rapid clicks cannot stack windows.
        if (!WindowManager.instance.IsQueueEmpty())
        {
            return;
        }
        SoundManager.Instance.PlaySingle("Click");
        switch (openWindow)
        {
            case OpenWindowFromPanel.OpenShop: OpenShop();
                break;
            case OpenWindowFromPanel.OpenCloseSettingsWindow: OpenCloseSettingsWindow();
                break;
            case OpenWindowFromPanel.OpenStock: OpenStock();
                break;
            case OpenWindowFromPanel.OpenMap: OpenMap();
                break;
            case OpenWindowFromPanel.OpenCalendar: OpenCalendar();
                break;
            case OpenWindowFromPanel.OpenCollectionWindow: OpenCollectionWindow();
                break;
            case OpenWindowFromPanel.OpenBankCoins: OpenBankCoins();
                break;
            case OpenWindowFromPanel.OpenBankGems: OpenBankGems();
                break;
            case OpenWindowFromPanel.OpenWorkerPurchase: OpenWorkerPurchase();
                break;
            case OpenWindowFromPanel.OpenEnergyPurchase: OpenEnergyPurchase();
                break;
            case OpenWindowFromPanel.SwitchFriendPanel: SwitchFriendPanel();
                break;
            case OpenWindowFromPanel.OpenQuest: OpenQuestWindow();
                break;
            case OpenWindowFromPanel.OpenRetention: OpenRetentionWindow();
                break;
            case OpenWindowFromPanel.OpenEventShop: OpenEventShopWindow();
                break;
            case OpenWindowFromPanel.OpenEventWindow: OpenEventWindow();
                    break;
            case OpenWindowFromPanel.OpenMiniGameWindow: OpenMiniGameWindow();
                break;
            case OpenWindowFromPanel.OpenGameRatingWindow: OpenGameRatingWindow();
                break;
            case OpenWindowFromPanel.OpenPrestigeWindow: OpenPrestigeWindow();
                break;
            // Values with no case, such as OpenCookiesPurchase, reach this branch and open
            // nothing.
            default: break;
        }
    }
    
    /// <summary>
    /// Each property below returns one fixed OpenWindowFromPanel value and reads no state.
    /// </summary>
    public OpenWindowFromPanel openShop
    {
        get { return OpenWindowFromPanel.OpenShop; }
    }
    
    public OpenWindowFromPanel openCloseSettingsWindow
    {
        get { return OpenWindowFromPanel.OpenCloseSettingsWindow; }
    }
    
    public OpenWindowFromPanel openStock
    {
        get { return OpenWindowFromPanel.OpenStock; }
    }
    
    public OpenWindowFromPanel openMap
    {
        get { return OpenWindowFromPanel.OpenMap; }
    }
    
    public OpenWindowFromPanel openCalendar
    {
        get { return OpenWindowFromPanel.OpenCalendar; }
    }
    
    public OpenWindowFromPanel openCollectionWindow
    {
        get { return OpenWindowFromPanel.OpenCollectionWindow; }
    }
    
    public OpenWindowFromPanel openBankCoins
    {
        get { return OpenWindowFromPanel.OpenBankCoins; }
    }
    
    public OpenWindowFromPanel openBankGems
    {
        get { return OpenWindowFromPanel.OpenBankGems; }
    }
    
    public OpenWindowFromPanel openWorkerPurchase
    {
        get { return OpenWindowFromPanel.OpenWorkerPurchase; }
    }
    
    /// <summary>
    /// The switch in OpenWindow has no case for this value, so passing it does nothing.
    /// </summary>
    public OpenWindowFromPanel openCookiesPurchase
    {
        get { return OpenWindowFromPanel.OpenCookiesPurchase; }
    }
    
    public OpenWindowFromPanel openEnergyPurchase
    {
        get { return OpenWindowFromPanel.OpenEnergyPurchase; }
    }
    
    public OpenWindowFromPanel switchFriendPanel
    {
        get { return OpenWindowFromPanel.SwitchFriendPanel; }
    }
    
    public OpenWindowFromPanel openwQuest
    {
        get { return OpenWindowFromPanel.OpenQuest; }
    }
    
    public OpenWindowFromPanel openRetention
    {
        get { return OpenWindowFromPanel.OpenRetention; }
    }
    
    public OpenWindowFromPanel openEventShop
    {
        get { return OpenWindowFromPanel.OpenEventShop; }
    }

    public OpenWindowFromPanel openEventWindow
    {
        get { return OpenWindowFromPanel.OpenEventWindow; }
    }

    public OpenWindowFromPanel openMiniGameWindow
    {
        get { return OpenWindowFromPanel.OpenMiniGameWindow; }
    }

    public OpenWindowFromPanel openGameRatingWindow
    {
        get { return OpenWindowFromPanel.OpenGameRatingWindow; }
    }

    public OpenWindowFromPanel openPrestigeWindow
    {
        get { return OpenWindowFromPanel.OpenPrestigeWindow; }
    }
}
