/*
 * Shows the materials a picked unit needs for its next level, and starts the upgrade when the
 * stock covers them. OpenWindow passes the level data to Initialization. Initialization reads the
 * upgrade time and the material list at the unit's current level, spawns one item per material and
 * subscribes CheckButtonColor to stock updates. CheckButtonColor recolours the button and sets
 * upgradeBttnActive. Click reads that flag to choose between starting the work and raising
 * InactiveButtonClick. Each opening must be followed by CloseWindow, which drops the stock handler
 * and the spawned items.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using System.Collections;

public class SingleWindow : Window
{
    /// <summary>
    /// Maps material sid to required count for the current level. It is filled in Initialization,
    /// and CheckButtonColor and Click check or take it as a whole.
    /// </summary>
    private Dictionary<int, int> need;
    private JsonData recipeData;
    private bool enoughToProduct;
    private UIScrollView scrollView;

    /// <summary>
    /// Number of material items spawned; GridReposition uses it to decide whether the list scrolls.
    /// </summary>
    private int counter;

    /// <summary>
    /// Set by CheckButtonColor and reset to true in Initialization; Click starts the upgrade only
    /// while it is true.
    /// </summary>
    private bool upgradeBttnActive;

    public UIFont normFont, greyFont;

    public GameObject upgradeButton;
    public GameObject constructionItem;

    public UILabel levelLabel;
    public UILabel constructUnitName;

    public int upgradeTime;
    public UILabel upgradeTimeLabel;


    private void Initialization(GameDataModel.DevelData data)
    {
        var unit = RaycastThrow.Instance.pickedUnit.GetComponent<Unit>();
        enoughToProduct = true;

        var curLevel = unit.unitLevel;
        levelLabel.text = Lang.localeDictionary["flash:1449051588959"];

        // A missing level entry falls back to zero, so the upgrade then finishes at the moment it
        // starts.
        try
        {
            upgradeTime = data.Req[curLevel].t;
        }
        catch
        {
            upgradeTime = 0;
        }

        upgradeTimeLabel.text = TimeConverter.timeToCuts(upgradeTime);

        // The next level's material map (sid to count) and time are both at the current level's
        // step.
        need = new Dictionary<int, int>();

        upgradeBttnActive = true;
        counter = 0;

        // The scroll panel is reset before items are added, so each opening starts unscrolled.
        scrollView = grid.GetComponentInParent<UIScrollView>();
        scrollView.transform.localPosition = new Vector3(0, -12, 0);
        scrollView.GetComponent<UIPanel>().clipOffset = new Vector2(0, 0);

        grid.GetComponent<UIGrid>().Reposition();

        foreach (var material in data.Obj[curLevel])
        {
            int tempsid = material.Key;
            int count = material.Value;
            need.Add(tempsid, count);
            bool hasEnough = Stock.instance.CheckMaterial(tempsid, count);
            GameObject obj = NGUITools.AddChild(grid, constructionItem);
            obj.GetComponent<ConstructionItem>().Initialization(tempsid, count, hasEnough);
            // Registered so that ClearObjects removes the item when the upgrade starts or the
            // window closes.
            objectsToClear.Add(obj);
            counter++;
        }
        // Started by name, so renaming GridReposition breaks this call without a compile error.
        StartCoroutine("GridReposition");

        CheckButtonColor();

        // Each opening adds this handler to the static event and CloseWindow removes it, so the
        // two must stay paired.
        Stock.OnStockUpdate += CheckButtonColor;
    }

    public override IEnumerator GridReposition()
    {
        grid.GetComponent<UIGrid>().Reposition();
        grid.transform.localPosition = new Vector3(-17, 17, 0);
        // The scroll decision waits until the end of the frame. With counter at four or fewer,
        // scrolling is off: three materials disable it, five enable it.
        yield return new WaitForEndOfFrame();
        if (counter <= 4)
            scrollView.enabled = false;
        else
            scrollView.enabled = true;
    }

    /// <summary>
    /// Runs at setup and on every stock update. The button sprite, the alpha of button children 1
    /// and 3 (255 or 80), and the time label's colour and font all follow whether the stock covers
    /// every entry in need. The child indices depend on the button's hierarchy order.
    /// </summary>
    public void CheckButtonColor()
    {
        enoughToProduct = Stock.instance.CheckMaterial(need);

        if (enoughToProduct)
        {
            upgradeButton.transform.GetChild(0).gameObject.GetComponent<UISprite>().spriteName = "YellowBttnSliced";
            upgradeButton.GetComponent<UIButton>().normalSprite = "YellowBttnSliced";
            upgradeBttnActive = true;
            upgradeButton.transform.GetChild(1).gameObject.GetComponent<UISprite>().color = new Color32(255, 255, 255,
                255);
            upgradeButton.transform.GetChild(3).gameObject.GetComponent<UISprite>().color = new Color32(255, 255, 255,
                255);
            upgradeTimeLabel.color = new Color32(255, 255, 255,
                255);
            upgradeTimeLabel.bitmapFont = normFont;
        }
        else
        {
            upgradeButton.transform.GetChild(0).gameObject.GetComponent<UISprite>().spriteName = "GreyBttnSliced";
            upgradeButton.GetComponent<UIButton>().normalSprite = "GreyBttnSliced";
            upgradeBttnActive = false;
            upgradeButton.transform.GetChild(1).gameObject.GetComponent<UISprite>().color = new Color32(255, 255, 255,
                80);
            upgradeButton.transform.GetChild(3).gameObject.GetComponent<UISprite>().color = new Color32(255, 255, 255,
                80);
            upgradeTimeLabel.color = new Color32(255, 255, 255, 160);
            upgradeTimeLabel.bitmapFont = greyFont;
        }
    }

    public override void Click()
    {
        SoundManager.Instance.PlaySingle("Click");
        if (upgradeBttnActive)
        {
            // Stock is checked again because it may have changed since the last CheckButtonColor.
            enoughToProduct = Stock.instance.CheckMaterial(need);
            if (!enoughToProduct)
            {
                // If the recipe includes sid 4 and CheckMaterial(4) passes, the purchase window
                // for sid 4 opens; any other shortfall opens simple window 0.
                if (need.ContainsKey(4) && Stock.instance.CheckMaterial(4))
                    WindowManager.instance.helper.OpenPurchaseWindow(4, WindowPriority.Normal);
                else
                    WindowManager.instance.helper.OpenSimpleWindow(0, WindowPriority.Normal);
            }
            else
            {
                var unit = RaycastThrow.Instance.pickedUnit.GetComponentInChildren<Unit>();
                // Materials are taken and the item list cleared before the work starts. The finish
                // time is now plus upgradeTime, so now 1000 and upgradeTime 600 give 1600.
                Stock.instance.TakeAll(need);
                ClearObjects();
                var startTime = UnixTime.instance.GetNowTime();
                var finishTime = startTime + upgradeTime;
                QuestManager.instance.CheckAction(unit.type, "reward", unit.sid, 1);
                unit.StartWork(finishTime, 0, "0");
                App.instance.EnableDisableCamera(false);
                WindowManager.instance.ClearQueue();
            }
        }
        else
        {
            // Raised only when something has subscribed; the null check avoids invoking an empty
            // event.
            if(InactiveButtonClick != null)
                InactiveButtonClick();
        }
    }

    public static event System.Action InactiveButtonClick;

    public override void OpenWindow(int id, Hashtable contentParams)
    {
        // contentParams is not passed to the base; only its "data" entry is read here.
        base.OpenWindow(id, null);

        Initialization(contentParams["data"] as GameDataModel.DevelData);
        // Scale is set to one first, so ScaleFrom grows the window from zero to full size.
        gameObject.transform.localScale = Vector3.one;
        iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f));
    }

    public override void CloseWindow(bool CascadeClose = false)
    {
        base.CloseWindow(CascadeClose);
        Stock.OnStockUpdate -= CheckButtonColor;

        // DestroyImmediate removes the panel's SpringPanel at once, before the next opening resets
        // the panel position.
        if (scrollView.GetComponent<SpringPanel>())
            DestroyImmediate(scrollView.GetComponent<SpringPanel>());

        ClearObjects();
    }

}
