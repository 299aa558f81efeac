/*
 * Shows one quest entry: labels, reward tab, new-quest badge, background size and collider,
 * character picture and timer. QuestItemController drives it. UpdateNewMark stores the quest ID
 * before its first wait, and UpdateSpriteAndCollider reads that ID, so the badge coroutine has to
 * be started first. New quests animate in after short delays, while quests already seen jump
 * straight to the final state. OnDisable and ClearViewOnDisable return the tweens and the loaded
 * picture to their start state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class QuestItemView : MonoBehaviour
{
    [SerializeField] private TweenAlpha descriptionTw;
    [SerializeField] private TweenAlpha gridWidgetTw;
    
    [SerializeField] private GameObject rewardTab;
    [SerializeField] private GameObject newMark;
    [SerializeField] private BoxCollider collider;  
    
    [SerializeField] private UILabel titleLabel;
    [SerializeField] private UILabel descriptionLabel;
    [SerializeField] private UILabel rewardLabel;
    [SerializeField] private UILabel timerLabel;

    [SerializeField] private UISprite backSprite;
    [SerializeField] private UI2DSprite personageSprite;
    [SerializeField] private UISprite timerBack;
    private Sprite loadedPersonageSprite;

    private int questId;
    
    /// <summary>
    /// Fade duration for new quests, and the delay before the badge and the fades begin.
    /// </summary>
    private float scrollTweenTime = 0.3f;
    private float waitAfterOpen = .2f;

    public void UpdateText(string title, string description)
    {
        titleLabel.text = title;
        descriptionLabel.text = description;
        rewardLabel.text = Lang.localeDictionary["flash:1447939811359"];
    }

    public IEnumerator UpdateNewMark(int currentQuestId)
    {
        questId = currentQuestId;
        // For a new quest the badge appears after waitAfterOpen and pops in from zero scale over
        // one second with an elastic ease; otherwise it is hidden at once.
        if (QuestManager.instance.IsThisQuestIsNew(currentQuestId))
        {
            yield return new WaitForSeconds(waitAfterOpen);
            NGUITools.SetActive(newMark, true);
            iTween.ScaleFrom(newMark,
                iTween.Hash("scale", Vector3.zero, "time", 1f, "easetype", iTween.EaseType.easeOutElastic));
        }
        else
        {
            NGUITools.SetActive(newMark, false);
            yield return null;
        }
    }

    public void EnableDisableRewardTab(bool enable)
    {
        NGUITools.SetActive(rewardTab, enable);
    }

    public IEnumerator UpdateSpriteAndCollider(int missionsCount)
    {
        // The tweens are set back to their start, so the fade always begins from the same point.
        descriptionTw.tweenFactor = 0f;
        gridWidgetTw.tweenFactor = 0f;
        // One mission fits a background 260 high, and more missions use 337; the width is 760
        // either way.
        if (missionsCount == 1)
        {
            backSprite.SetDimensions(760, 260);
        }
        else
        {
            backSprite.SetDimensions(760, 337);
        }
        
        // New quests wait 0.2 s, then another 0.3 s, then fade in over 0.3 s. Seen quests get zero
        // duration, so PlayForward shows the end state at once.
        if (QuestManager.instance.IsThisQuestIsNew(questId))
        {
            yield return new WaitForSeconds(waitAfterOpen);
            descriptionTw.duration = scrollTweenTime;
            gridWidgetTw.duration = scrollTweenTime;
            yield return new WaitForSeconds(.3f);
            descriptionTw.PlayForward();
            gridWidgetTw.PlayForward();
        }
        else
        {
            descriptionTw.duration = 0f;
            gridWidgetTw.duration = 0f;
            descriptionTw.PlayForward();
            gridWidgetTw.PlayForward();
        }

        // The collider takes the same size as the background and is centered lower for the taller
        // layout. For new quests this happens only after the waits above.
        if (missionsCount == 1)
        {
            collider.center = new Vector3(0, -25, 0);
            collider.size = new Vector3(760, 260, 0);
        }
        else
        {
            collider.center = new Vector3(0, -55, 0);
            collider.size = new Vector3(760, 337, 0);
        }   
        yield return null;
    }

    public void UpdatePersonage(int personageID)
    {
        // Pictures are loaded from Resources by character ID, and the reference is kept so
        // ClearSprite can unload it.
        string path = "BigSprites/Quests/QuestPic_" + personageID.ToString();
        loadedPersonageSprite = Resources.Load<Sprite>(path);
        personageSprite.sprite2D = loadedPersonageSprite;
    }

    public void UpdateTimer(string time = null)
    {
        // A null or empty string hides the whole timer, background included.
        if (string.IsNullOrEmpty(time))
        {
            NGUITools.SetActive(timerBack.gameObject, false);
            return;
        }
        NGUITools.SetActive(timerBack.gameObject, true);
        timerLabel.text = time;
    }

    public void SetTimerQuestSkin(bool value)
    {
        Color color;
        if (value)
        {
            backSprite.spriteName = "FramePaperBacking";
            // Timed quests use the framed backing with a warm tint; other quests use the plain
            // backing in white, which leaves the sprite untinted.
            ColorUtility.TryParseHtmlString("#FFD777FF", out color);
            backSprite.color = color;
        }
        else
        {
            backSprite.spriteName = "PaperBacking";
            ColorUtility.TryParseHtmlString("#FFFFFFFF", out color);
            backSprite.color = color;
        }
    }

    public void ClearViewOnDisable()
    {
        ClearSprite();

    }

    private void ClearSprite()
    {
        // The sprite is detached before the asset is unloaded, so the widget keeps no reference to
        // it.
        personageSprite.sprite2D = null;
        Resources.UnloadAsset(loadedPersonageSprite);
    }

    private void OnDisable()
    {
        // The fade tweens return to their start state, so the next enable begins from scratch.
        descriptionTw.ResetToBeginning();
        gridWidgetTw.ResetToBeginning();   
    }
}
