/*
 * Fills an energy shop section with purchase items and a tutorial character prompt. OpenWindow
 * keeps the caller's parameter table, adds view, title and message entries to it, and passes the
 * view and message into Initialization. Initialization hides the message box, loads the character
 * sprite and sets the box's visibility. It then hands each visible energy record of that view,
 * with the shared parameter table, to the next PurchaseItem slot. HideSection drops and unloads
 * the sprite loaded there.
 */
using UnityEngine;
using System.Collections;
using System;
using SuperBank;

public class SectionEnergy : Window, IBankSection {

	// display items
	[Header("Energy")]
	public PurchaseItem[] items;

    private GameDataModel.EnergyDataCollection data;
    private Hashtable windowParams;

    public event Action<int, int> OnScroll;

    #region Tutorial
    [Header("Tutorial")]
    public UI2DSprite characterSprite;
    private Sprite _loadedSprite;
    public GameObject messageBox;
    public UILabel messageLabel;
    #endregion

    public void Initialization(string view, string message = "")
	{
        NGUITools.SetActive(this.messageBox, false);
        SetCharacterSprite();
        ShowHideMessageBox(message);
        data = GameData.GetModel<GameDataModel.EnergyDataModel>().GetAllEnergyData();
		int idx = 0;
		int skipped = 0;
        // skipped counts matched records and picks the slot, so items needs at least one entry per
        // visible record of the view. Order is shifted by earlier matches: the third match with
        // Order 5 gets 7. idx stays 0, so a record whose OutSid is 0 gets order -1 and forY
        // instead.
        foreach(int sid in  data.Keys) {
            if (data[sid].View == view && data[sid].Visible) {
                int order = data[sid].Order;
                order += skipped;
                bool forY = false;
                if(idx == data[sid].OutSid){
					order = -1;
                    forY = true;
                }
                items[skipped].Initialization(data[sid], windowParams, order, forY);
                skipped++;
            }
		}
	}

    private void SetCharacterSprite() {
        _loadedSprite = Resources.Load<Sprite>("BigSprites/ErrorPic/Worker");
        characterSprite.sprite2D = _loadedSprite;
        characterSprite.MakePixelPerfect();
    }

    private void ShowHideMessageBox(string message) {
        // With a non-empty message the box shows only while CheckMaterial(4) fails; an empty
        // message leaves it hidden as Initialization set it.
        if(!Stock.instance.CheckMaterial(4) && message != String.Empty) {
            NGUITools.SetActive(this.messageBox, true);
        } else if (Stock.instance.CheckMaterial(4) && message != String.Empty){
            NGUITools.SetActive(this.messageBox, false);
        }
        messageLabel.text = message;
    }

	public override void OpenWindow(int id, Hashtable contentParams)
	{
        var message = Lang.localeDictionary["flash:1501770764839"];
        windowParams = contentParams;
		// Hashtable.Add throws if the caller's table already holds one of these keys, so the view
		// read back below is the "energy" added here.
		windowParams.Add("view", "energy");
		windowParams.Add("title", Lang.GetTitle(4));
        windowParams.Add("message", message);
        Initialization(contentParams["view"] as string, message);
    }

    public void HideSection() {
        if (characterSprite != null) {
            characterSprite.sprite2D = null;
        }
        if(_loadedSprite != null) {
            Resources.UnloadAsset(_loadedSprite);
        }
    }

    public bool IsThinDown {
        get {
            return true;
        }
    }
}
