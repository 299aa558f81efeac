/*
 * Asks the player to log in to Facebook. OpenWindow plays a scale-in, runs Initialization and
 * loads the character picture. Login either starts Facebook initialization or queues the
 * no-internet window, and closes in both cases. CloseWindow unloads the picture, restores full
 * scale and sets the Facebook notification flag from the checkbox state that ChangeShowState
 * toggles.
 */
using System.Collections;
using SaveManagerNamespace;
/// <summary>
/// Класс для этого окна
/// </summary>
#region Settings Window
using UnityEngine;

public class LoginNoticeWindow : Window
{
    #region Поля, которые выставляются по ссылкам из префаба
    public GameObject button;
    public UILabel messageLabel;
    public UILabel buttonLabel;
    public UILabel dontShowLabel;
    public GameObject buttonParticles;

    [SerializeField]
    public UI2DSprite characterSprite;
    private Sprite loadedSprite;

    #endregion // Поля, которые выставляются по ссылкам из префаба
    // Выставляется по нажатию на чёкбокс
    private bool dontShowAgain;
    /// <summary>
    /// Инициализация окна
    /// </summary>
    public void Initialization(bool needCheckBox = false, bool needParticles = false)
    {
        // With the checkbox the button sits at y -18, without it at y -40; OpenWindow passes only
        // needParticles, so from there the -40 position is used.
        if (needCheckBox)
        {
            button.transform.localPosition = new Vector3(111, -18, 0);
        }
        else
        {
            button.transform.localPosition = new Vector3(111, -40, 0);
        }

        NGUITools.SetActive(buttonParticles, needParticles);
        // When already logged in, the connection is recorded at once, before the player presses
        // anything.
        if (FacebookManager.IsLoggedToFB)
        {
            LoginChecked();
        }
    }

    /// <summary>
    /// Вызывается из префаба при старте
    /// </summary>
    void Start()
    {
        SetLocales();
    }

    #region Processing of localizeble labels
    /// <summary>
    /// Обработка всех локализуемых надписей
    /// </summary>
    private void SetLocales()
    {
        messageLabel.text = Lang.localeDictionary["flash:1477491163779"];
        buttonLabel.text = Lang.localeDictionary["flash:1477491240812"];
        dontShowLabel.text = Lang.localeDictionary["flash:1477561606916"];
    }
    #endregion // Processing of localizeble labels

    #region Sprites control 
    private void SetSprites(bool setNow)
    {
        // The loaded asset is kept in loadedSprite so the same object can be unloaded on close;
        // the widget is detached first so it holds no reference to the unloaded asset.
        if (setNow)
        {
            loadedSprite = Resources.Load<Sprite>("BigSprites/RateAndFb/FbPic");
            characterSprite.sprite2D = loadedSprite;
            characterSprite.MakePixelPerfect();
        }
        else
        {
            characterSprite.sprite2D = null;
            Resources.UnloadAsset(loadedSprite);
        }
    }
    #endregion

    #region Buttons and other interactions
    /// <summary>
    /// Вызывается по нажатию на кнопку чекбокса
    /// </summary>
    public void ChangeShowState()
    {
        SoundManager.Instance.PlaySingle("Click");
        dontShowAgain = !dontShowAgain;
    }

    /// <summary>
    /// Вызывается по нажатию на главную кнопку окна
    /// </summary>
    public void Login()
    {
        SoundManager.Instance.PlaySingle("Click");

        if (NetworkManager.checkInternetQuick())
        {
            FacebookManager.instance.FacebookInitialization();
            CloseWindow();
        }
        else
        {
            WindowManager.instance.AddWindowToQueue(WindowUtility.noInternetWindow, WindowPriority.Normal);
            CloseWindow();
        }
    }

    private static int fbTarget = 1;

    /// <summary>
    /// Static so it runs without a window instance; stores NeedConnectFb as 1 and reports the
    /// social/facebook action to QuestManager with fbTarget as its value.
    /// </summary>
    public static void LoginChecked()
    {
        PrefsManager.SetObj(PrefsTypes.NeedConnectFb, 1);
        QuestManager.instance.CheckAction("social", "facebook", fbTarget);
    }
    #endregion
    #region Открытие и закрытие окна
    /// <summary>
    /// Открываем и закрываем окно
    /// </summary>
    public override void OpenWindow(int id, Hashtable contentParams = null)
    {
        base.OpenWindow(id, null);
        bool needParticles = false;
        // A Hashtable yields null for a missing key, so a missing entry leaves particles off; a
        // present value that is not a bool would make the cast throw.
        if (contentParams != null && contentParams["needParticles"] != null)
        {
            needParticles = (bool) contentParams["needParticles"];
        }

        iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.3f));
        Initialization(needParticles: needParticles);
        SetSprites(true);
    }
    public override void CloseWindow(bool CascadeClose = false)
    {
        SetSprites(false);
        base.CloseWindow(CascadeClose);
        // ScaleFrom animates back to the current scale, so a window closed during the 0.3 s
        // scale-in would reopen smaller without this reset.
        if (transform.localScale.x < 1)
        {
            transform.localScale = Vector3.one;
        }
        // Изменяем нотифаер окна
        if (dontShowAgain)
        {
            NotificationManager.instance.showFB = false;
        }
        else
        {
            NotificationManager.instance.showFB = true;
        }
    }
    #endregion
}
#endregion // Settings Window
