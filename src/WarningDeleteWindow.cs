/*
 * Shows a confirmation dialog for deleting a unit, with a message built from the unit name and an
 * optional sprite. OpenWindow expects a Hashtable with "panel" (a ConfirmReplace) and "unitName",
 * plus an optional "incomeSprite" sid. Both buttons play a click and clear
 * ConfirmReplace.replace.isDuplicated before closing; only the delete button calls the panel's
 * DeleteUnit.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Окно с предупреждением, при попытке удалить предыдущую обстановку.
/// </summary>
public class WarningDeleteWindow : Window
{
    #region Variables

    public UILabel titleLabel;
    public UILabel messageLabel;
    public UILabel deleteLabel;
    public UILabel noLabel;
    public UI2DSprite sprite;

    /// <summary>
    /// Panel that receives DeleteUnit when deletion is confirmed.
    /// </summary>
    private ConfirmReplace panel;

    #endregion

    #region Methods

    private void Start() 
    {
        titleLabel.text = Lang.localeDictionary["flash:1478015738627"];
        deleteLabel.text = Lang.localeDictionary["flash:1382952379774"];
        noLabel.text = Lang.localeDictionary["flash:1396963190624"];
    }
    public void Initialization(ConfirmReplace panel, string unitName, int incomeSprite = 0)
    {
        this.panel = panel;
        messageLabel.text = Locale.Concat("flash:1382952379968", new string[] { unitName });

        // A sid of 0 keeps the prefab's sprite; any other sid loads that sprite and fits it into
        // 160 by 160.
        if (incomeSprite != 0)
        {
            sprite.sprite2D = SpriteManager.instance.GetSprite(incomeSprite);
            sprite.keepAspectRatio = UIWidget.AspectRatioSource.Free;
            SpriteManager.MakeSpritePerfect(sprite, 160, 160);
        }
    }
    public void DeleteUnit()
    {
        SoundManager.Instance.PlaySingle("Click");
        ConfirmReplace.replace.isDuplicated = false;
        panel.DeleteUnit();
        this.CloseWindow();
    }
    public void NotDeleteUnit()
    {
        SoundManager.Instance.PlaySingle("Click");
        ConfirmReplace.replace.isDuplicated = false;
        this.CloseWindow();
    }
    public override void OpenWindow(int id, Hashtable contentParams)
    {
        // The base receives null, so only this override reads the parameters.
        base.OpenWindow(id, null);

        int incomeSprite = 0;
        if (contentParams.ContainsKey("incomeSprite"))
        {
            incomeSprite = (int)contentParams["incomeSprite"];
        }
        Initialization(contentParams["panel"] as ConfirmReplace, contentParams["unitName"] as string, incomeSprite);

        // Resets the scale to one before tweening up from zero, so each opening grows over half a
        // second.
        this.gameObject.transform.localScale = Vector3.one;
        iTween.ScaleFrom(this.gameObject, iTween.Hash("scale", Vector3.zero, "time", .5f));
    }
    public override void CloseWindow(bool CascadeClose = false)
    {
        base.CloseWindow(CascadeClose);
        // Clears the camera's clicked object so the click that opened the dialog isn't acted on
        // again.
        Camera.main.GetComponent<RaycastThrow>().clickObject = null;
    }

    #endregion
}
