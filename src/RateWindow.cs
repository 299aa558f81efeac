/*
 * A rate-the-game window. Opening it loads a character picture, pops the window in from zero scale
 * and can show button particles. The rate button opens the store page when the device is online
 * and swaps this window for a no-internet window otherwise. The don't-show checkbox only takes
 * effect on close, where it sets whether the rate reminder may appear again, and closing also
 * unloads the picture.
 */
using System.Collections;
using UnityEngine;

public class RateWindow : Window
{
    public UILabel titleLabel;
    public UILabel messageLabel;
    public UILabel dontShowLabel;
    public UILabel rateLabel;
    public GameObject buttonParticles;
    public GameObject checkBox;
    private bool dontShowAgain = false;
    
    [SerializeField] public UI2DSprite characterSprite;
    private Sprite loadedSprite;
    
    public void ChangeShowState()
    {
        SoundManager.Instance.PlaySingle("Click");
        // Only flips the local flag, and nothing is stored until CloseWindow copies the flag into
        // NotificationManager.
        dontShowAgain = !dontShowAgain;
    }
    
    public void Initialization(bool needParticles = false, bool needCheckBox = true)
    {
        NGUITools.SetActive(buttonParticles, needParticles);
    }
    
    private void Start()
    {
        SetLocales();
    }
    
    private void SetLocales()
    {
		titleLabel.text = Lang.localeDictionary["flash:1475570607984"];
		messageLabel.text = Lang.localeDictionary["flash:1477491308579"];
		dontShowLabel.text = Lang.localeDictionary["flash:1477561606916"];
		rateLabel.text = Lang.localeDictionary["flash:1477491389271"];
    }
    
    private void SetSprites(bool setNow)
    {
        // true loads the picture from Resources and sizes the widget to it. false detaches the
        // picture and unloads the asset, so OpenWindow and CloseWindow must stay paired.
        if (setNow)
        {
            loadedSprite = Resources.Load<Sprite>("BigSprites/RateAndFb/RatePic"); 
            characterSprite.sprite2D = loadedSprite;
            characterSprite.MakePixelPerfect();
        } 
        else
        {
            characterSprite.sprite2D = null;
            Resources.UnloadAsset(loadedSprite);
        }
    }
    
    public void RateNow()
	{
		SoundManager.Instance.PlaySingle("Click");
        if (NetworkManager.checkInternetQuick())
        {
            Application.OpenURL("https://play.google.com/store/apps/details?id=com.drasarex.GoldenFrontier");
            // Reports the rate action to the quest system, and one second later records in prefs
            // that the rate button was clicked.
            QuestManager.instance.CheckAction("social", "rate", rateTarget, 1, 0.5f);
            Invoke("InvokeSetInt", 1f);
            CloseWindow(false);        
        }
        else
        {
            CloseWindow(false); 
            WindowManager.instance.AddWindowToQueue(WindowUtility.noInternetWindow, WindowPriority.Normal, null);
        }
    }
    
    private void InvokeSetInt()
    {
        SaveManagerNamespace.PrefsManager.SetObj(SaveManagerNamespace.PrefsTypes.ClickRateButton, 1);
    }

    public override void OpenWindow(int id, Hashtable contentParams)
    {
        // The base window gets null instead of contentParams, but contentParams is still read
        // below, so callers must pass a table, even an empty one.
        base.OpenWindow(id, null);

        bool needParticles = false;
        if (contentParams.ContainsKey("needParticles"))
        {
            needParticles = (bool)contentParams["needParticles"];
        }
        Initialization(needParticles);
        SetSprites(true);
        iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.3f));
    }

    public override void CloseWindow(bool CascadeClose = false)
    {
        SetSprites(false);
        base.CloseWindow(CascadeClose);
        
        // A checked box switches the reminder off, and closing with the box unchecked switches it
        // back on.
        if (dontShowAgain)
        {
            NotificationManager.instance.showRate = false;
        }
        else
        {
            NotificationManager.instance.showRate = true;
        }

        // Closing during the 0.3-second pop-in leaves the scale below 1, and resetting it to one
        // keeps the next ScaleFrom ending at full size.
        if (transform.localScale.x < 1)
        {
            transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Target value passed to the quest check for the rate action.
    /// </summary>
    static int rateTarget = 1;
}
