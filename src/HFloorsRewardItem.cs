/*
 * Shows one floor reward, material key with amount value, with a choose button and a take button;
 * each UpdateItem call shows exactly one of the two. Taking adds the amount to stock, flies the
 * icon from the window and tells HFloorsWindow a level is complete. Choosing asks the window to
 * update its reward items and switches this item to its take button.
 */
using UnityEngine;

public class HFloorsRewardItem : MonoBehaviour
{
    [SerializeField]
    private HFloorsWindow hFloorsWindow;
    [SerializeField]
    private UILabel countLabel;
    [SerializeField]
    private UILabel chooseButtonLabel;
    [SerializeField]
    private UILabel takeButtonLabel;
    [SerializeField]
    private GameObject chooseButton;
    [SerializeField]
    private GameObject takeButton;
    [SerializeField]
    private UISprite chooseButtonSprite;
    [SerializeField]
    private UI2DSprite materialSprite;
    [SerializeField]
    private ClickTipOnCollider clickTip;

    private GameDataModel.HFloorsData hFloorsData;
    private int count;
    private int currentLevel;
    private int key;
    private int value;
    private bool canChooseReward;

    public void Initialization(int key, int value, GameDataModel.HFloorsData hFloorsData, int currentLevel)
    {
        this.hFloorsData = hFloorsData;
        this.currentLevel = currentLevel;
        this.key = key;
        this.value = value;

        clickTip.Initialization(gameObject, key, false);

        SetLocales(value);
        SetSprites(key);

        // ChooseRewardButton returns early while this is true, so the choose handler does nothing
        // until UpdateItem passes false for isTakeReward.
        canChooseReward = true;
    }

    private void SetLocales(int value)
    {
        countLabel.text = "x" + value;
        chooseButtonLabel.text = Lang.localeDictionary["flash:1382952379978"];
        takeButtonLabel.text = Lang.localeDictionary["flash:1480443546989"];
    }

    private void SetSprites(int sid)
    {
        materialSprite.sprite2D = SpriteManager.instance.GetSprite(sid);
        SpriteManager.MakeSpritePerfect(materialSprite, 135, 130);
    }

    /// <summary>
    /// isChooseReward picks which button shows. isTakeReward becomes canChooseReward and turns the
    /// choose button gray when true and green when false.
    /// </summary>
    public void UpdateItem(bool isChooseReward, bool isTakeReward)
    {
        canChooseReward = isTakeReward;

        NGUITools.SetActive(chooseButton, isChooseReward);
        NGUITools.SetActive(takeButton, !isChooseReward);

        chooseButtonSprite.spriteName = isTakeReward ? "GrayBttn64" : "GreenBttn64";
    }

    public void ChooseRewardButton()
    {
        if(canChooseReward)
        {
            return;
        }

        // Asks the window to refresh its items, then shows this item's take button with the green
        // choose sprite and canChooseReward set to false.
        hFloorsWindow.UpdateHFloorsRewardItem(true, false);
        UpdateItem(false, false);
    }

    public void TakeRewardButton()
    {
        // Does not check canChooseReward; only the take button's visibility decides when this
        // runs.
        Window.MakeFly(key, hFloorsWindow.transform);
        Stock.instance.Add(key, value);
        hFloorsWindow.CompleteOneLevel();
    }

}
