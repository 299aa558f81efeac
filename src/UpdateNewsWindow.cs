/*
 * Shows the news popup for one game update: a title, header image, formatted description and a
 * scrollable row of the items it unlocks. OpenWindow expects an updateId parameter and calls
 * Initialize, which creates the item rows and records them in objectsToClear. CloseWindow destroys
 * those rows and unloads the header sprite. Arrows and scrolling are enabled only when more than
 * three items are shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UI.Windows;
using UnityEngine;

public class UpdateNewsWindow : Window
{
    public UI2DSprite headSprite;
    Sprite loadedSprite;
    public UILabel okButton;
    public UILabel description;
    public UILabel titleLabel;
    public GameObject itemPref;
    public UIScrollView scroll;
    List<int> openItems;
    int itemsCount;
    public GameObject leftArrow;
    public GameObject rightArrow;


    void Start()
    {
        okButton.text = Lang.localeDictionary["flash:1382952380298"];
    }

    public void Initialize(string updateId)
    {
        var updateModel = GameData.GetModel<GameDataModel.UpdateDataModels>().GetUpdateData(updateId);
        titleLabel.text = Lang.localeDictionary[updateModel.Title];
        Debug.Log("try load icon: BigSprites/" + updateModel.Preview);
        loadedSprite = Resources.Load<Sprite>("BigSprites/" + updateModel.Preview);
        headSprite.sprite2D = loadedSprite;
        headSprite.MakePixelPerfect();
        var locDescriptionText = Lang.localeDictionary[updateModel.Description];
        // Double ampersands become a new line starting with a dash, then single ones become plain
        // new lines. The order matters: "A&&B&C" gives A, new line, -B, new line, C, while
        // replacing single ampersands first would turn each "&&" into two line breaks.
        var dotReplace = locDescriptionText.Replace("&&", "\n-");
        var nLineReplace = dotReplace.Replace("&", "\n");
        description.text = nLineReplace;

        openItems = new List<int>();

        foreach (var pair in updateModel.Items)
        {
            var storageType = GameData.GetModel<GameDataModel.StorageDataModel>().GetStorageType(pair.Key);
            var visibility = GameData.GetModel<GameDataModel.StorageDataModel>().IsVisible(pair.Key);
            // Materials, collections and items marked invisible are left out.
            if (storageType == "Material" || storageType == "Collection" || visibility == false)
            {
                continue;
            }
            openItems.Add(pair.Key);
        }

        itemsCount = 0;

        foreach (var id in openItems)
        {
            var item = NGUITools.AddChild(grid, itemPref);
            var wnd = item.GetComponent<UpdateWindowItem>();
            wnd.sprite.sprite2D = SpriteManager.instance.GetSprite(id);
            wnd.sid = id;
            wnd.titleLabel.text = Lang.GetTitle(id);
            SpriteManager.MakeSpritePerfect(wnd.sprite, 80, 98);
            // Registered for ClearObjects, so the rows are destroyed on close.
            objectsToClear.Add(item);
            itemsCount++;
        }

        if (itemsCount > 3)
        {
            grid.GetComponentInParent<UIProgressBar>().value = 0f;
            UpdateScrollArrows(0f);
        }

        if (itemsCount <= 3)
        {
            NGUITools.SetActive(leftArrow, false);
            NGUITools.SetActive(rightArrow, false);
        }
        else
        {
            NGUITools.SetActive(rightArrow, true);
        }

        StartCoroutine(ScrollReposition());
    }

    IEnumerator ScrollReposition()
    {
        // Each step waits for the end of a frame: the grid is laid out first, the scroll view is
        // reset after that, and scrolling is enabled only when there are more than three items.
        yield return new WaitForEndOfFrame();
        grid.GetComponent<UIGrid>().Reposition();
        grid.GetComponent<UIGrid>().repositionNow = true;
        yield return new WaitForEndOfFrame();
        scroll.ResetPosition();
        yield return new WaitForEndOfFrame();
        if (itemsCount <= 3)
        {
            scroll.enabled = false;
        }
        else
        {
            scroll.enabled = true;
        }
    }

    public void UpdateScrollArrows(float value)
    {
        if (itemsCount <= 3)
        {
            return;
        }
        // Thresholds use itemsCount + 3. With 5 items that is 8, so the left arrow hides below 1/8
        // + 0.01 = 0.135 and the right arrow hides above 7/8 - 0.03 = 0.845; between them both
        // arrows show.
        var tempItemsCount = (float)itemsCount + 3;
        if (itemsCount > 3)
        {
            if (value < (1 / tempItemsCount) + 0.01f)
            {
                NGUITools.SetActive(leftArrow, false);
            }
            else if (value > ((1 / tempItemsCount) * (tempItemsCount - 1)) - 0.03f)
            {
                NGUITools.SetActive(rightArrow, false);
            }
            else if (itemsCount > 3)
            {
                NGUITools.SetActive(leftArrow, true);
                NGUITools.SetActive(rightArrow, true);
            }
        }
    }

    public override void OpenWindow(int id, Hashtable contentParams)
    {
        // contentParams must contain updateId, as it is read without a check; the base call
        // receives no parameters.
        base.OpenWindow(id);
        var updateId = contentParams["updateId"].ToString();
        Initialize(updateId);
        iTween.ScaleFrom(this.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f));
    }

    public override void CloseWindow(bool CascadeClose = false)
    {
        // The sprite reference is dropped before the asset is unloaded.
        headSprite.sprite2D = null;
        Resources.UnloadAsset(loadedSprite);
        ClearObjects();
        base.CloseWindow(CascadeClose);
        // Restores full scale in case the window closes while the opening tween still has it
        // shrunk.
        if (transform.localScale.x < 1f) transform.localScale = Vector3.one;
    }
}
