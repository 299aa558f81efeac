/*
 * Builds a purchase window that lists energy offers for one view. OpenWindow keeps the content
 * table, reads the view, title and optional message from it, and calls Initialization.
 * Initialization clears the previous items and creates one purchase item for each visible entry
 * whose View matches. It then sizes the background, grid and scroll panel by how many items it
 * created. CloseWindow releases the character sprite, restores the scale and destroys the created
 * items.
 */
using System.Collections;
using CustomLogger;
using GameDataModel;
using UnityEngine;

public class PurchaseWindow : Window
{
    public UI2DSprite characterSprite;
    private Sprite _loadedSprite;
    public GameObject messageBox;
    public UILabel messageLabel;

    public GameObject purchaseItem;
    public UILabel titleWindowLabel;
    public UISprite background;

    public EnergyDataCollection data;
    private UIScrollView scroll;
    /// <summary>
    /// Set in OpenWindow before Initialization runs, and handed to every item; it is null until
    /// OpenWindow has been called once.
    /// </summary>
    private Hashtable windowParams;

    public void Initialization(string view, string windowTitle, string message = "")
    {
        NGUITools.SetActive(messageBox, false);
        titleWindowLabel.text = windowTitle;
        ClearObjects();
        scroll = grid.GetComponentInParent<UIScrollView>();
        data = GameData.GetModel<EnergyDataModel>().GetAllEnergyData();

        var count = 0;
        var visible = true;
        // Stays 0 throughout, so the check below marks each entry whose OutSid is 0 with order -1
        // and the outSid flag.
        var outSidNumber = 0;

        foreach (var index in data.Keys)
            if (data[index].View == view)
            {
                if (data[index].Visible)
                {
                    var _go = NGUITools.AddChild(grid, purchaseItem);
                    objectsToClear.Add(_go);
                    var order = data[index].Order;
                    // Offsets the entry's order by the number of items already placed: the third
                    // visible item (count 2) with Order 2 gets 4.
                    order = order + count;
                    var outSid = false;
                    if (outSidNumber == data[index].OutSid)
                    {
                        order = -1;
                        outSid = true;
                    }

                    _go.GetComponent<PurchaseItem>().Initialization(data[index], windowParams, order, outSid);
                    count++;
                }
                else
                {
                    // Records that a matching entry was skipped, which is used only to log an
                    // error when nothing was created.
                    visible = false;
                }
            }

        // Four or fewer items turn scrolling off and use a 780-wide clip rect; more items turn it
        // on with an 810-wide rect.
        if (count <= 4)
        {
            scroll.enabled = false;
            scroll.GetComponent<UIPanel>().SetRect(0, 85, 780, 530);
        }
        else
        {
            scroll.enabled = true;
            scroll.GetComponent<UIPanel>().SetRect(0, 85, 810, 530);
        }

        // One to three items are centred, with background widths 520 or 710; four are pinned left
        // at x -292 with width 900; zero only logs.
        switch (count)
        {
            case 0:
                if (!visible)
                    CustomLogger.DebugLogger.Error(this,
                        "Объекты найдены, но отключены (visible == \"0\")");
                break;
            case 1:
            case 2:
            {
                var grid1 = grid.GetComponent<UIGrid>();
                grid1.pivot = UIWidget.Pivot.Center;
                grid.transform.localPosition = new Vector3(0, -6);
                background.SetDimensions(520, 400);
            }
                break;
            case 3:
            {
                var grid1 = grid.GetComponent<UIGrid>();
                grid1.pivot = UIWidget.Pivot.Center;
                grid.transform.localPosition = new Vector3(0, -6);
                background.SetDimensions(710, 400);
            }
                break;
            case 4:
            {
                var grid1 = grid.GetComponent<UIGrid>();
                grid1.pivot = UIWidget.Pivot.Left;
                grid.transform.localPosition = new Vector3(-292, -6);
                background.SetDimensions(900, 400);
            }
                break;
        }

        if (count > 4)
        {
            var grid1 = grid.GetComponent<UIGrid>();
            grid1.pivot = UIWidget.Pivot.Left;
            grid.transform.localPosition = new Vector3(-310, -6);
            background.SetDimensions(960, 400);
        }

        // Refreshed after the resize so the collider matches the new background size.
        NGUITools.UpdateWidgetCollider(background.gameObject);
        grid.GetComponent<UIGrid>().Reposition();

        var panel = grid.GetComponentInParent<UIPanel>();
        // Resets the clip offset, spring target and panel position, so a reused window starts at
        // the beginning of the list.
        panel.clipOffset = Vector3.zero;
        panel.GetComponent<SpringPanel>().target = Vector3.zero;
        panel.transform.localPosition = new Vector3(0, -55);
        grid.GetComponent<UIGrid>().repositionNow = true;

        SetCharacterSprite();
        ShowHideMessageBox(message);
    }

    private void SetCharacterSprite()
    {
        _loadedSprite = Resources.Load<Sprite>("BigSprites/ErrorPic/Worker");
        characterSprite.sprite2D = _loadedSprite;
        characterSprite.MakePixelPerfect();
    }

    private void ShowHideMessageBox(string message)
    {
        // A non-empty message shows the box when the material check fails and hides it when the
        // check passes; an empty message leaves the box hidden, as set at the start of
        // Initialization.
        if (!Stock.instance.CheckMaterial(Stock.GameMaterialType.glassParticles) &&
            message != string.Empty)
            NGUITools.SetActive(messageBox, true);
        else if (Stock.instance.CheckMaterial(Stock.GameMaterialType.glassParticles) &&
                 message != string.Empty)
            NGUITools.SetActive(messageBox, false);
        messageLabel.text = message;
    }

    public override void OpenWindow(int id, Hashtable contentParams)
    {
        // The base class gets no parameters; this class keeps the table itself.
        base.OpenWindow(id, null);
        windowParams = contentParams;
        var message = string.Empty;
        // Only "message" is optional; a missing or non-string "view" or "title" becomes null
        // through the as cast.
        if (contentParams.ContainsKey("message")) message = contentParams["message"] as string;
        Initialization(contentParams["view"] as string, contentParams["title"] as string, message);
        iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f));
    }

    public override void CloseWindow(bool CascadeClose = false)
    {
        characterSprite.sprite2D = null;
        // Detaches the sprite from the widget before unloading the asset that SetCharacterSprite
        // loaded.
        Resources.UnloadAsset(_loadedSprite);
        // Restores full scale if the window closes while it is still shrunk, for example during
        // the opening scale tween.
        if (transform.localScale.x < 1) transform.localScale = Vector3.one;
        ClearObjects();
        base.CloseWindow(CascadeClose);
    }
}
