/*
 * Builds the settings window: localized labels, sound and music toggles, social and game-service
 * connect buttons, promo tiles that open store pages, cache clearing and a rate-limited support
 * report. Awake fills the static texts and toggle states once, while OpenWindow refreshes the
 * connection buttons and loads the promo sprites on every open, and CloseWindow unloads those
 * sprites again. The report path runs SendToServer, SendReportWebRequest, ReportRequestCoroutine
 * and MessageDelay in turn, sharing the _canSendMessage flag as a cooldown gate. Cache clearing is
 * a coroutine that chains a waiting window, an info window and a reload prompt.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Core.GameServices;
using Facebook.Unity;
using SaveManagerNamespace;
using UnityEngine;

[RequireComponent(typeof(SettingsScrollController))]
public class SettingsWindow : Window
{
    #region FB
    [SerializeField]
    private GameObject FBButton;
    [SerializeField]
    private UISprite FBBack;
    [SerializeField]
    private UILabel FBLabel;
    #endregion

    #region Game service
    [SerializeField]
    private GameObject GSButton;
    [SerializeField]
    private UISprite GSBack;
    [SerializeField]
    private UISprite GSIcon;
    [SerializeField]
    private UILabel GSLabel;
    #endregion

    #region Basic
    [SerializeField]
    private UILabel rateLabel;
    [SerializeField]
    private UILabel clearCacheLabel;
    /// <summary>
    /// Set by CheckSocialButtons on each open and read by LoginFB to choose between connecting and
    /// disconnecting.
    /// </summary>
    private bool _fbConnected;

    [SerializeField]
    private UIToggle soundToggle;
    [SerializeField]
    private UIToggle musicToggle;
    [SerializeField]
    private UISprite languageSprite;
    [SerializeField]
    private UILabel languageLabel;
    [SerializeField]
    private UIInput messageInput;
    [SerializeField]
    private UIInput emailInput;
    [SerializeField]
    private UILabel symbolsCountLabel;
    [SerializeField]
    private UILabel messageTitle;
    [SerializeField]
    private UILabel emailTitle;
    [SerializeField]
    private UILabel sendButtonLabel;
    [SerializeField]
    private UILabel userIdLabel;
    [SerializeField]
    private UILabel titleLabel;
    [SerializeField]
    private UILabel goToButton1;
    [SerializeField]
    private UILabel goToButton2;
    [SerializeField]
    private UILabel goToButton3;
    [SerializeField]
    private UILabel goToButton4;

    [SerializeField] private UI2DSprite deepseaPromoSprite;
    [SerializeField] private UI2DSprite domePromoSprite;
    [SerializeField] private UI2DSprite totemPromoSprite;
    [SerializeField] private UI2DSprite lumeriaPromoSprite;

    /// <summary>
    /// Assets loaded by SetLanguageSprite, kept so UnloadAssetLanguageSprite can release them when
    /// the window closes.
    /// </summary>
    private Sprite deepseaLoadedSprite;
    private Sprite domeLoadedSprite;
    private Sprite totemLoadedSprite;
    private Sprite lumeriaLoadedSprite;
    #endregion

    #region Report
    /// <summary>
    /// Cleared after a successful report and set again by MessageDelay 300 seconds later, so at
    /// most one report goes out per cooldown.
    /// </summary>
    private bool _canSendMessage;
    /// <summary>
    /// Used only by OnTextInput for the counter text and its color.
    /// </summary>
    private const int MaxSymbols = 300;
    #endregion

    #region Hidden settings

    private bool _showFPS;
    #endregion

    private void Awake()
    {
        SetBasicOptions();
    }

    /// <summary>
    /// Runs once from Awake, so the language flag, labels and toggle states show the values at that
    /// moment and are not refreshed by later opens.
    /// </summary>
    private void SetBasicOptions()
    {
        SwitchLanguageFlag();

        titleLabel.text = Lang.localeDictionary["flash:1494517266901"];
        rateLabel.text = Lang.localeDictionary["flash:1475570607984"];
        clearCacheLabel.text = Lang.localeDictionary["flash:1497882697389"];
        messageTitle.text = Lang.localeDictionary["flash:1483022552377"];
        emailTitle.text = Lang.localeDictionary["flash:1483023597922"];
        sendButtonLabel.text = Lang.localeDictionary["flash:1382952380137"];
        userIdLabel.text = Lang.localeDictionary["flash:1482931430513"] + " " + User.instance.userID;
        goToButton1.text = Lang.localeDictionary["flash:1495621369151"];
        goToButton2.text = Lang.localeDictionary["flash:1495621369151"];
        goToButton3.text = Lang.localeDictionary["flash:1495621369151"];
        goToButton4.text = Lang.localeDictionary["flash:1495621369151"];

        _canSendMessage = true;
        _showFPS = true;
        // Starts the toggles from SoundManager's current flags, so EnableSound and EnableMusic
        // later write back what the player changes.
        soundToggle.Set(SoundManager.Instance.IsPlaySoundEfx, true);
        musicToggle.Set(SoundManager.Instance.IsPlaySoundMusic, true);

        GSIcon.spriteName = "GPIcon";
        SpriteManager.MakeSpritePerfect(GSIcon, 64, 50);
    }

    #region Social button

    public void OpenCommunity()
    {
        SoundManager.Instance.PlaySingle("Click");
        Application.OpenURL("http://www.facebook.com/examplegamecommunity/");
        CloseWindow(false);
    }

    public void OpenDeveloper()
    {
        SoundManager.Instance.PlaySingle("Click");
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.drasarex.GoldenFrontier");
        CloseWindow();
    }

    /// <summary>
    /// Outside the main world the button is shown gray and disabled, but its label still reflects
    /// the login state.
    /// </summary>
    private void CheckSocialButtons()
    {
        FBButton.GetComponentInChildren<UIButton>().isEnabled = WorldManager.instance.IsMainWorld;
        if (WorldManager.instance.IsMainWorld)
        {
            if (Facebook.Unity.FB.IsLoggedIn)
            {
                FBLabel.text = Lang.localeDictionary["flash:1480498379105"];
                FBBack.spriteName = "GreenBttn";
                FBButton.GetComponentInChildren<UIButton>().normalSprite = "GreenBttn";
                _fbConnected = true;
            }
            else
            {
                FBLabel.text = Lang.localeDictionary["flash:1480498278623"];
                FBBack.spriteName = "RedBttn";
                FBButton.GetComponentInChildren<UIButton>().normalSprite = "RedBttn";
                _fbConnected = false;
            }
        }
        else
        {
            FBBack.spriteName = GRAY_BUTTON;
            FBButton.GetComponentInChildren<UIButton>().enabled = false;
            FBButton.GetComponentInChildren<UIButton>().normalSprite = GRAY_BUTTON;
            if (Facebook.Unity.FB.IsLoggedIn)
            {
                FBLabel.text = Lang.localeDictionary["flash:1480498379105"];
            }
            else
            {
                FBLabel.text = Lang.localeDictionary["flash:1480498278623"];
            }
        }
    }


    /// <summary>
    /// Used both at open time and as the callback that TryConnectToGameService invokes with the
    /// connection result.
    /// </summary>
    private void UpdateGameServiceButton(bool isConnected)
    {
        if (isConnected)
        {
            const string connectLabel = "flash:1480499453610";
            GSLabel.text = Lang.localeDictionary[connectLabel];
            GSBack.spriteName = "GreenBttn";
            GSButton.GetComponentInChildren<UIButton>().normalSprite = "GreenBttn";
        }
        else
        {
            const string disconnectLabel = "flash:1480499411937";
            GSLabel.text = Lang.localeDictionary[disconnectLabel];
            GSBack.spriteName = "RedBttn";
            GSButton.GetComponentInChildren<UIButton>().normalSprite = "RedBttn";
        }
    }

    public void LoginFB()
    {
        SoundManager.Instance.PlaySingle("Click");

        // The branch follows the state cached at open, not a fresh login check.
        if (!_fbConnected)
        {
            FacebookManager.instance.FacebookInitialization();
            QuestManager.instance.CheckAction("social", "facebook", 1, 1, 0.5f);
            CloseWindow(false);
        }
        else
        {
            // Both pref flags are reset before disconnecting.
            PrefsManager.SetObj(PrefsTypes.NeedConnectFb, 0);
            PrefsManager.SetObj(PrefsTypes.NeedSyncSave, 0);
            FacebookManager.instance.DisconnectFB();
            CloseWindow(false);
        }
    }

    public void ConnectToGameService()
    {
        SoundManager.Instance.PlaySingle("Click");

        // The connect branch hands UpdateGameServiceButton in as a callback so the button is
        // repainted once the result arrives.
        if (GameServicesConnection.IsConnected())
        {
            GameServicesConnection.DisconnectFromGameService();
        }
        else
        {
            GameServicesConnection.TryConnectToGameService(UpdateGameServiceButton, true);
        }
    }

    #endregion

    public void OnClearCacheClick()
    {
        SoundManager.Instance.PlaySingle("Click");
        StartCoroutine(ClearCache());
    }

    private IEnumerator ClearCache()
    {
        // The waiting window covers the screen while the cache is being cleared.
        WindowManager.instance.AddWindowToQueue(WindowUtility.waitToLoadWindow, WindowPriority.OverOtherWindows, null);
        // Caching.ClearCache returns false while cached content is still in use, so the loop
        // retries once per frame until it succeeds.
        while (!Caching.ClearCache())
        {
            yield return null;
        }

        // Clearing the loader's bundle list and the stored version and dependency data keeps them
        // consistent with the now empty cache.
        AssetBundleLoader.instance.ClearLoadedBundlesList();
        PrefsManager.SetObj(PrefsTypes.BundleVersionData, string.Empty);
        PrefsManager.SetObj(PrefsTypes.SidToBundleNameDependency, string.Empty);

        yield return new WaitForSeconds(2.0f);

        // The waiting window may already have been closed during the two-second pause, so it is
        // closed only if still active.
        if (WindowManager.instance.windowsInstances[WindowUtility.waitToLoadWindow].gameObject.activeSelf)
        {
            WaitToLoadWindow.instance.CloseWindow();
        }

        WindowManager.instance.helper.OpenSimpleWindow(0, WindowPriority.OverOtherWindows, null, SimpleWindowType.ClearCache);
        // Polls each frame until the player dismisses the clear-cache notice, then asks for a
        // reload.
        while (true)
        {
            if (!WindowManager.instance.windowsInstances[WindowUtility.simpleWindow].gameObject.activeSelf)
            {
                break;
            }

            yield return new WaitForEndOfFrame();
        }

        WindowManager.instance.helper.OpenSimpleWindow(0, WindowPriority.OverOtherWindows, null, SimpleWindowType.Reload);
    }

    public void OpenLanguageWindow()
    {
        SoundManager.Instance.PlaySingle("Click");
        WindowManager.instance.AddWindowToQueue(
            WindowUtility.chooseLangWindow, 
            WindowPriority.OverOtherWindows,
            null
        );
    }

    /// <summary>
    /// A language code not listed leaves the label and sprite as they were.
    /// </summary>
    private void SwitchLanguageFlag()
    {
        switch (Lang.GetCurrLanguage())
        {
            case "ru":
                languageLabel.text = "Russian";
                languageSprite.spriteName = "Russian";
                break;
            case "en":
                languageLabel.text = "English";
                languageSprite.spriteName = "English";
                break;
            case "de":
                languageLabel.text = "German";
                languageSprite.spriteName = "German";
                break;
            case "pl":
                languageLabel.text = "Polish";
                languageSprite.spriteName = "Polish";
                break;
            case "es":
                languageLabel.text = "Spanish";
                languageSprite.spriteName = "Spanish";
                break;
            case "fr":
                languageLabel.text = "French";
                languageSprite.spriteName = "French";
                break;
            case "it":
                languageLabel.text = "Italian";
                languageSprite.spriteName = "Italian";
                break;
            case "nl":
                languageLabel.text = "Dutch";
                languageSprite.spriteName = "Dutch";
                break;
            case "pt":
                languageLabel.text = "Portuguese";
                languageSprite.spriteName = "Portuguese";
                break;
        }
    }

    /// <summary>
    /// Totem and Lumeria have separate art for Russian, chosen from Lang.pickedLanguage. Dome and
    /// Deepsea use one image for all languages.
    /// </summary>
    private void SetLanguageSprite()
    {
        const string promoFilePathBase = "BigSprites/SettingPromo/";
        var isRussian = Lang.pickedLanguage == "ru";

        var totemSpriteName = isRussian ? "TotemRu" : "Totem";
        totemLoadedSprite = Resources.Load<Sprite>(promoFilePathBase + totemSpriteName);
        totemPromoSprite.sprite2D = totemLoadedSprite;

        const string domeSpriteName = "Dome";
        domeLoadedSprite = Resources.Load<Sprite>(promoFilePathBase + domeSpriteName);
        domePromoSprite.sprite2D = domeLoadedSprite;

        var lumeriaSpriteName = isRussian ? "LumeriaRu" : "Lumeria";
        lumeriaLoadedSprite = Resources.Load<Sprite>(promoFilePathBase + lumeriaSpriteName);
        lumeriaPromoSprite.sprite2D = lumeriaLoadedSprite;

        const string deepSeaSpriteName = "Deepsea";
        deepseaLoadedSprite = Resources.Load<Sprite>(promoFilePathBase + deepSeaSpriteName);
        deepseaPromoSprite.sprite2D = deepseaLoadedSprite;
    }

    /// <summary>
    /// Each UI reference is cleared before its asset is unloaded, so no widget is left pointing at
    /// a released sprite.
    /// </summary>
    private void UnloadAssetLanguageSprite()
    {
        totemPromoSprite.sprite2D = null;
        Resources.UnloadAsset(totemLoadedSprite);
        lumeriaPromoSprite.sprite2D = null;
        Resources.UnloadAsset(lumeriaLoadedSprite);
        domePromoSprite.sprite2D = null;
        Resources.UnloadAsset(domeLoadedSprite);
        deepseaPromoSprite.sprite2D = null;
        Resources.UnloadAsset(deepseaLoadedSprite);
    }

    #region Toggles

    public void EnableSound()
    {
        SoundManager.Instance.PlaySingle("Click");
        SoundManager.Instance.IsPlaySoundEfx = soundToggle.value;
    }

    public void EnableMusic()
    {
        SoundManager.Instance.PlaySingle("Click");
        SoundManager.Instance.IsPlaySoundMusic = musicToggle.value;
    }
    #endregion

    public void OnPushSettingsButtonClick()
    {
        SoundManager.Instance.PlaySingle("Click");
        WindowManager.instance.AddWindowToQueue(
            WindowUtility.pushSettingsWindow,
            WindowPriority.OverOtherWindows,
            null
        );
    }

    #region Report

    /// <summary>
    /// Empty message or email returns without any feedback. Otherwise a case-insensitive pattern
    /// check picks between sending, a cooldown notice and a wrong-mail notice.
    /// </summary>
    public void SendToServer(string message, string email)
    {
        if (string.IsNullOrEmpty(message) || string.IsNullOrEmpty(email))
        {
            return;
        }

        var emailIsValid = Regex.IsMatch(email, @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z", RegexOptions.IgnoreCase);
        if (emailIsValid)
        {
            if (_canSendMessage)
            {
                SendReportWebRequest(message, email);
            }
            else
            {
                WindowManager.instance.helper.OpenSimpleWindow(0, WindowPriority.OverOtherWindows, null, SimpleWindowType.MessageDelay);
            }
        }
        else
        {
            WindowManager.instance.helper.OpenSimpleWindow(0, WindowPriority.OverOtherWindows, null, SimpleWindowType.WrongMail);
        }
    }

    /// <summary>
    /// Measures the input label's text. For example, 305 characters show "305/300" in the first
    /// color, and 300 or fewer use the second.
    /// </summary>
    public void OnTextInput()
    {
        symbolsCountLabel.text = messageInput.label.text.Length + "/" + MaxSymbols;
        symbolsCountLabel.color = messageInput.label.text.Length > MaxSymbols ? new Color32(163, 27, 4, 255) : new Color32(137, 94, 37, 255);
    }

    /// <summary>
    /// Without internet it shows the no-internet window and sends nothing, leaving the cooldown
    /// untouched.
    /// </summary>
    private void SendReportWebRequest(string message, string email)
    {
        if (!NetworkManager.checkInternetQuick())
        {
            WindowManager.instance.AddWindowToQueue(WindowUtility.noInternetWindow, WindowPriority.OverOtherWindows, null);
            return;
        }

        // Both message and email are lowercased before being sent.
        var sendMessage = message.ToLower();
        var sendEmail = email.ToLower();

        var webRequestParams = new Dictionary<string, string>
        {
            { "ctr", "user" },
            { "act", "report" },
            { "uID", SocialNetworking.instance.UserId },
            { "aka", SocialNetworking.instance.GetAka() },
            { "email", sendEmail },
            { "msg", sendMessage }
        };

        var result = WebRequestPost.StartSocketWebRequest(webRequestParams, WebRequestPost.RouteType.Default, null);
        StartCoroutine(ReportRequestCoroutine(result));
    }

    /// <summary>
    /// Polls the request every 0.1 seconds until it reports finish.
    /// </summary>
    private IEnumerator ReportRequestCoroutine(WebRequestResult result)
    {
        while (!result.finish)
        {
            yield return new WaitForSeconds(0.1f);
        }

        var answer = result.resultString;

        // An empty answer ends the coroutine silently, with no window and no cooldown.
        if (string.IsNullOrEmpty(answer))
        {
            yield break;
        }

        if (answer == "ERROR")
        {
            WindowManager.instance.helper.OpenSimpleWindow(0, WindowPriority.OverOtherWindows, null, SimpleWindowType.Error);
        }
        else
        {
            // On any non-empty answer other than "ERROR", the report counts as delivered: the
            // cooldown starts and both input fields are cleared.
            WindowManager.instance.helper.OpenSimpleWindow(0, WindowPriority.OverOtherWindows, null, SimpleWindowType.MessageCallback);
            _canSendMessage = false;
            StartCoroutine(MessageDelay());

            messageInput.value = string.Empty;
            messageInput.label.text = string.Empty;
            emailInput.value = string.Empty;
            emailInput.label.text = string.Empty;
        }
    }

    /// <summary>
    /// Reopens sending 300 seconds after a successful report.
    /// </summary>
    private IEnumerator MessageDelay()
    {
        yield return new WaitForSeconds(300);
        _canSendMessage = true;
    }

    #endregion

    public void ShowHideFPS()
    {
        _showFPS = !_showFPS;
    }

    public void GoTotem()
    {
        SoundManager.Instance.PlaySingle("Click");
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.drasarex.TotemFarm");
    }

    public void GoDome()
    {
        SoundManager.Instance.PlaySingle("Click");
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.drasarex.dome");
    }

    public void GoLumeria()
    {
        SoundManager.Instance.PlaySingle("Click");
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.Drasarex.CloudKingdom");
    }

    public void GoDeepsea()
    {
        SoundManager.Instance.PlaySingle("Click");
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.drasarex.deep");
    }

    /// <summary>
    /// The scale tween grows the window from 0.01 to its current scale over 0.5 seconds. Connection
    /// buttons and promo sprites are refreshed on every open, pairing with the unload in
    /// CloseWindow.
    /// </summary>
    public override void OpenWindow(int id, Hashtable contentParams = null)
    {
        base.OpenWindow(id);

        iTween.ScaleFrom(gameObject, iTween.Hash("scale", new Vector3(0.01f, 0.01f, 1f), "time", 0.5f));

        CheckSocialButtons();
        UpdateGameServiceButton(GameServicesConnection.IsConnected());
        SetLanguageSprite();
    }

    public override void CloseWindow(bool CascadeClose = false)
    {
        UnloadAssetLanguageSprite();

        // A close during the opening tween can leave the scale below 1. Resetting it keeps the
        // next ScaleFrom from starting at a shrunken size.
        if (transform.localScale.x < 1f)
        {
            transform.localScale = Vector3.one;
        }

        base.CloseWindow(CascadeClose);
    }
}
