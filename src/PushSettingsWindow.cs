/*
 * Lets the player choose which kinds of push notification are on, all kept in one bitmask int. On
 * start the labels get localized text, and the stored mask is loaded into the six toggles. Each
 * toggle change flips its bit in _settings, and the save button writes _settings to prefs and
 * closes the window. The window scales in from zero when opened and is set back to full scale
 * before it closes.
 */
using UnityEngine;
using System.Collections;
using SaveManagerNamespace;

public class PushSettingsWindow : Window
{
    [SerializeField]
    UILabel chooseButtonLabel;
    [SerializeField]
    UILabel harvestLabel;
    [SerializeField]
    UILabel animalsLabel;
    [SerializeField]
    UILabel craftLabel;
    [SerializeField]
    UILabel goldeDecorLabel;
    [SerializeField]
    UILabel everyDayLabel;
    [SerializeField]
    UILabel temporaryLabel;

    [SerializeField]
    UIToggle harvestToggle;
    [SerializeField]
    UIToggle animalsToggle;
    [SerializeField]
    UIToggle craftToggle;
    [SerializeField]
    UIToggle goldeDecorToggle;
    [SerializeField]
    UIToggle everyDayToggle;
    [SerializeField]
    UIToggle temporaryToggle;

    /// <summary>
    /// Working bitmask of PushSettings flags, written to prefs only when the save button is
    /// clicked.
    /// </summary>
    int _settings = 0;

    /// <summary>
    /// Each flag is a distinct power of two, so flags combine into one int with bitwise operations.
    /// No toggle here maps to PrefsSaved, and the load loop never reads bit 1.
    /// </summary>
    public enum PushSettings
    {
        PrefsSaved      = 1,
        Harvest         = 2,
        Animals         = 4,
        Craft           = 8,
        GoldenDecor     = 16,
        EveryDay        = 32,
        Temporary       = 64,
    }

    /// <summary>
    /// Int copies of the flags; LoadSettings starts its bit walk from Temporary, the highest toggle
    /// bit.
    /// </summary>
    public readonly int Harvest         = (int) PushSettings.Harvest;
    public readonly int Animals         = (int) PushSettings.Animals;
    public readonly int Craft           = (int) PushSettings.Craft;
    public readonly int GoldenDecor     = (int) PushSettings.GoldenDecor;
    public readonly int EveryDay        = (int) PushSettings.EveryDay;
    public readonly int Temporary       = (int) PushSettings.Temporary;


    void Start()
    {
        SetLocales();
        LoadSettings();
    }

    void SetLocales()
    {
        chooseButtonLabel.text = Lang.localeDictionary["flash:1382952380160"];
        harvestLabel.text = Lang.localeDictionary["flash:1485791399537"];
        animalsLabel.text = Lang.localeDictionary["flash:1485791531967"];
        craftLabel.text = Lang.localeDictionary["flash:1485791558527"];
        goldeDecorLabel.text = Lang.localeDictionary["flash:1485791583366"];
        everyDayLabel.text = Lang.localeDictionary["flash:1382952380042"];
        temporaryLabel.text = Lang.localeDictionary["flash:1485791644031"];

    }

    public void OnSaveButtonClick()
    {
        SoundManager.Instance.PlaySingle("Click");
        PrefsManager.SetObj(PrefsTypes.PushIDS, _settings);
        CloseWindow();
    }

    /// <summary>
    /// pushID is expected to be a single flag value. XOR turns that bit on if it is off and off if
    /// it is on, so two calls with the same ID cancel out.
    /// </summary>
    public void OnToggleChange(int pushID)
    {
        SoundManager.Instance.PlaySingle("ArrowClick");

        _settings ^= pushID;
        print(_settings);
    }

    void LoadSettings()
    {
        int setting = (int) PrefsManager.GetObj(PrefsTypes.PushIDS);

        // A stored 0 is read as 255, with every flag on, so all toggles show checked.
        if(setting == 0)
            setting = 255;

        _settings = setting;  

        // Walks the bits from highest to lowest: i runs 64, 32, 16, 8, 4, 2 and stops before 1.
        // setting / i % 2 reads bit i because the higher bits were already removed by setting %=
        // i.
        for(int i = Temporary; i > 1; i /= 2)
        {
            bool value = setting / i % 2 == 1;

            switch(i)
            {
                case 2:
                    harvestToggle.value = value;
                    break;
                case 4:
                    animalsToggle.value = value;
                    break;
                case 8:
                    craftToggle.value = value;
                    break;
                case 16:
                    goldeDecorToggle.value = value;
                    break;
                case 32:
                    everyDayToggle.value = value;
                    break;
                case 64:
                    temporaryToggle.value = value;
                    break;
                    
            }    
            
            // Flips bit i after its toggle is set, so when the loop ends, bits 2 to 64 of
            // _settings are the inverse of the loaded value and bits 1 and 128 keep theirs.
            // Example: a loaded 10 (Harvest and Craft) checks those two toggles and leaves
            // _settings at 116 (64+32+16+4).
            _settings ^= i;

            // Drops bit i and everything above it, so the next, smaller i sees only its own bit
            // and lower ones; for 10 at i = 8, 10 % 8 = 2.
            setting %= i;
        }
    }

    public override void OpenWindow(int id, Hashtable contentParams = null)
    {
        base.OpenWindow(id);

        // Animates from zero scale up to the current scale over half a second.
        iTween.ScaleFrom(this.gameObject, iTween.Hash("scale", Vector3.zero, "time", .5f));
    }

    public override void CloseWindow(bool CascadeClose = false)
    {
        // A close during the opening animation would leave the window shrunk. Snapping back to
        // full scale lets the next ScaleFrom animate to the right size.
        if(transform.localScale.x < 1f)
            transform.localScale = Vector3.one;

        base.CloseWindow(CascadeClose);
    }
}
