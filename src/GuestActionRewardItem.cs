/*
 * Shows one reward row: the reward icon and an "x"-prefixed count. The full overload also sets an
 * action count, a done mark and a highlight. The short overload hides the highlight and the
 * background and leaves the action label and mark as they were.
 */
using UnityEngine;

public class GuestActionRewardItem : MonoBehaviour
{
    [SerializeField]
    private UILabel actionsCountLabel;
    [SerializeField]
    private UISprite actionsSprite;
    [SerializeField]
    private UILabel rewardCountLabel;
    [SerializeField]
    private UI2DSprite rewardSprite;
    [SerializeField]
    private UISprite highlighSprite;
    [SerializeField]
    private UISprite backSprite;
    [SerializeField]
    private GameObject mark;

    private bool isPressed;
    private int rewardSid;

    public void Initialization(int rewardSid, int rewardCount, int actionsCount, bool wasMade = false, bool highlighted = false)
    {
        this.rewardSid = rewardSid;

        actionsCountLabel.text = actionsCount.ToString();
        // The tooltip on the actions sprite uses the fixed id 5, while the reward sprite's tooltip
        // uses rewardSid.
        actionsSprite.gameObject.GetComponent<ClickTipOnCollider>().Initialization(gameObject, 5);
        rewardSprite.gameObject.GetComponent<ClickTipOnCollider>().Initialization(gameObject, rewardSid);
        SetRewardLable(rewardCount);
        SetRewardSprite(rewardSid);
        NGUITools.SetActive(mark, wasMade);
        NGUITools.SetActive(highlighSprite.gameObject, highlighted);
    }

    public void Initialization(int rewardSid, int rewardCount)
    {
        rewardSprite.gameObject.GetComponent<ClickTipOnCollider>().Initialization(gameObject, rewardSid);
        SetRewardLable(rewardCount);
        SetRewardSprite(rewardSid);
        NGUITools.SetActive(highlighSprite.gameObject, false);
        NGUITools.SetActive(backSprite.gameObject, false);
    }

    /// <summary>
    /// A count of 3 gives the label "x3".
    /// </summary>
    private void SetRewardLable(int rewardCount)
    {
        rewardCountLabel.text = "x" + rewardCount;
    }

    private void SetRewardSprite(int rewardSid)
    {
        rewardSprite.sprite2D = SpriteManager.instance.GetSprite(rewardSid);
    }

}
