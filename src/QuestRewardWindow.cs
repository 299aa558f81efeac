/*
 * Shows the rewards for a finished quest and, on closing, spawns an animated collected-item icon
 * for each reward. OpenWindow loads the character picture and opens the base window. It then fills
 * the window from the item ID to count dictionary passed under "bonuses" in contentParams. That
 * dictionary is kept so CloseWindow can launch the icons after the window itself has closed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class QuestRewardWindow : Window
{
    public GameObject collectedItem;
    public GameObject rewardItem;
    public UIGrid rewardGrid;
    public UI2DSprite characterSprite;
    public UISprite background;
    public UILabel titleLabel;
    public UILabel yourRewardLabel;
    public UILabel goodLabel;

    public GameObject thanksLabel;
    
    private Sprite loadedSprite;
    /// <summary>
    /// Maps item ID to count; kept from Initialization until makeFly runs on close.
    /// </summary>
    private Dictionary<int, int> bonuses;

    public void Initialization(Dictionary<int, int> bonuses)
    {
        SoundManager.Instance.PlaySingle("QuestDone");
        thanksLabel.SetActive(false);
        this.bonuses = bonuses;
        foreach (var item in bonuses)
        {
            int sid = item.Key;
            int count = item.Value;
            GameObject go = NGUITools.AddChild(rewardGrid.gameObject, rewardItem);
            QuestUniversalItem qui = go.GetComponent<QuestUniversalItem>();
            qui.InitializationForReward(sid, count);
            go.GetComponent<ClickTipOnCollider>().Initialization(gameObject, sid);
            // Each reward row is tracked in the inherited objectsToClear list.
            objectsToClear.Add(go);
        }
        // The panel width follows the reward count while its height stays the same. No rewards
        // shows the thanks label instead, one or two give 525, three give 655, and four or more
        // give 755.
        NGUITools.SetActive(yourRewardLabel.gameObject, bonuses.Count > 0);
        switch (bonuses.Count)
        {
            case 0:
                thanksLabel.SetActive(true);
                break;
            case 1:
            case 2:
                background.SetDimensions(525, (int)background.localSize.y);
                break;
            case 3:
                background.SetDimensions(655, (int)background.localSize.y);
                break;
            default:
                background.SetDimensions(755, (int)background.localSize.y);
                break;
        }

        StartCoroutine(Repos());

        SetLocales();
    }

    private void SetLocales()
    {
        titleLabel.text = Lang.localeDictionary["flash:1447939811359"];
        goodLabel.text = Lang.localeDictionary["flash:1382952380298"];
        yourRewardLabel.text = Lang.localeDictionary["flash:1505893610004"];
        thanksLabel.GetComponent<UILabel>().text = Lang.localeDictionary["flash:1404394519330"];
    }

    public System.Collections.IEnumerator Repos()
    {
        // Waits for the end of the frame so the rows added this frame are in place before the grid
        // lays them out.
        yield return new WaitForEndOfFrame();
        rewardGrid.Reposition();
        rewardGrid.repositionNow = true;
    }

    public override void OpenWindow(int id, Hashtable contentParams)
    {
        loadedSprite = Resources.Load<Sprite>("BigSprites/RateAndFB/FbPic");
        characterSprite.sprite2D = loadedSprite;
        base.OpenWindow(id, contentParams);
        // contentParams must hold the bonuses dictionary; the picture is already set before
        // Initialization fills the rows.
        Initialization(contentParams["bonuses"] as Dictionary<int, int>);

        iTween.ScaleFrom(this.gameObject, iTween.Hash("scale", Vector3.zero, "time", .5f));
    }

    public override void CloseWindow(bool CascadeClose = false)
    {
        characterSprite.sprite2D = null;
        // The sprite is detached first, so the widget holds no reference to the unloaded asset.
        Resources.UnloadAsset(loadedSprite);

        if(transform.localScale.x < 1f)
            transform.localScale = Vector3.one;
        
        ClearObjects();
        base.CloseWindow(CascadeClose);
        // The icons are spawned after the base close, from the bonuses kept by Initialization.
        makeFly();
    }

    private void makeFly()
    {
        foreach (var bonus in bonuses)
        {   
            // Each icon starts at the center of MainPanel at double scale and shrinks to normal
            // size over three seconds while it flies.
            GameObject circle = NGUITools.AddChild(GameObject.Find("MainPanel"), collectedItem);
            CollectedItem itemCircle = circle.GetComponent<CollectedItem>();
            itemCircle.sid = bonus.Key;
            circle.transform.localPosition = Vector3.zero;
            circle.transform.localScale = new Vector3(2, 2, 1);
            iTween.ScaleTo(circle, iTween.Hash("scale", new Vector3(1, 1, 1),"time", 3f));
            // If Fly fails, only that icon is removed and the error is logged, so the remaining
            // rewards still get their icons.
            try {
                circle.GetComponent<CollectedItem>().Fly();
            }
            catch(Exception e) {
                Destroy(circle);
                Debug.LogError("(catch)QuestRewardWindow.makeFly: " + e.Message);
            }
        }
    }
}
