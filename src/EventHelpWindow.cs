/*
 * Shows a help window whose title, description and picture come from the open parameters. The
 * picture is loaded from Resources on open and unloaded on close.
 */
using System.Collections;
using UnityEngine;

public class EventHelpWindow : Window
{
    [SerializeField]
    private UILabel titleLabel;
    [SerializeField]
    private UILabel descriptionLabel;
    [SerializeField]
    private UI2DSprite dialogSprite;
    [SerializeField]
    private UILabel nextButtonLabel;

    private Sprite loadedSprite;

    // Use this for initialization
    void Start ()
	{
	    // The button label is set once, when the window first starts.
	    SetLocales();
	}

    void Initialization()
    {
        
    }

    private void SetLocales()
    {
        nextButtonLabel.text =  Lang.localeDictionary["flash:1506503472388"];
        
    }

    private void UpdateLocales(string windowTitle,string description)
    {
        // Both arguments are localization keys, not display text.
        titleLabel.text = Lang.localeDictionary[windowTitle];
        descriptionLabel.text = Lang.localeDictionary[description];
    }

    private void SetSprites()
    {

    }

    private void UpdateSprites(string sprite)
    {
        loadedSprite = Resources.Load<Sprite>("BigSprites/Quests/" + sprite);
        dialogSprite.sprite2D = loadedSprite;
        // Fits the loaded sprite to 225 by 283.
        SpriteManager.MakeSpritePerfect(dialogSprite, 225, 283);
    }

    public override void OpenWindow(int id, Hashtable contentParams)
    {
        base.OpenWindow(id,contentParams);
	    // All three parameters are required; a missing key throws on ToString.
	    UpdateLocales(contentParams["windowTitleLabel"].ToString(), contentParams["descriptionLabel"].ToString());
        UpdateSprites(contentParams["sprite"].ToString());
    }

    public override void CloseWindow(bool CascadeClose = false)
    {
        base.CloseWindow(CascadeClose);
        dialogSprite.sprite2D = null;
        // Unloads the sprite after clearing its reference from the widget.
        Resources.UnloadAsset(loadedSprite);
    }
}
