/*
 * Drives one booster button in the duck shooter mini-game: it shows the stocked count for its sid,
 * and a press either fires the static event chosen by effect and takes one unit from Stock, or,
 * with nothing stocked, opens a purchase window and pauses the mini-game. Initialization must run
 * first, because it sets the sprite, effect, time and the bonus-data index id. The count label
 * refreshes on every Stock.OnStockUpdate while the object is enabled.
 */
using UnityEngine;
using System.Collections;
using System;

public class DuckShooterBooster : MonoBehaviour
{

    [SerializeField]
    private UI2DSprite sprite;
    [SerializeField]
    private UILabel count;

    public int sid;
    private float time;
    private int effect;

    private int id;

    public static event Action<float> OnTimeAdd;

    public static event Action<float> OnFreezeDuck;

    public static Action OnBoomFruit;

    /// <summary>
    /// With the defaults, effect is -1. That value falls to the default case in ActionButton, so a
    /// press only takes stock.
    /// </summary>
    public void Initialization(int sid, int effect = -1, string sprite = "", float time = 0, int id = 0)
    {
        this.sid = sid;
        this.effect = effect;
        this.time = time;
        this.id = id;

        this.sprite.sprite2D = SpriteManager.instance.GetSprite(sid);
        UpdateCount();
    }

    public void UpdateCount()
    {
        count.text = Stock.instance.GetMaterialCount(sid).ToString();
    }

    public void ActionButton()
    {
        if (Stock.instance.GetMaterialCount(sid) > 0)
        {
            // Effect 0 fires OnBoomFruit, 2 passes time to OnTimeAdd and 3 passes time to
            // OnFreezeDuck. Effect 1 and any other value fire nothing but still reach the stock
            // step below.
            switch (effect)
            {
                case 0:
                    if (OnBoomFruit != null)
                        OnBoomFruit();
                    break;
                case 1:
                    break;
                case 2:
                    if (OnTimeAdd != null)
                        OnTimeAdd(time);
                    break;
                case 3:
                    if (OnFreezeDuck != null)
                        OnFreezeDuck(time);
                    break;
                default:

                    break;
            }

            // For sid 613 no unit is taken from stock, so pressing it never lowers its count.
            if (sid != 613)
                Stock.instance.Take(sid, 1, null);
        }
        else
        {
            // The purchase window gets the sprite and localized title of bonus entry id. They are
            // built before the open-window check, so id must be a valid index even when a window
            // is already open.
            Hashtable args = new Hashtable();
            args.Add("view", MiniGameManager.instance.GetMiniGameData.duckShooterBonusData[id].Sprite);
            args.Add("title", Lang.localeDictionary[MiniGameManager.instance.GetMiniGameData.duckShooterBonusData[id].Title]);

            // Only one purchase window opens at a time, and the mini-game is paused only when this
            // call actually opens one.
            if (!WindowManager.instance.IsWindowOpen(WindowUtility.purchaseWindow))
            {
                if (sid == 613)
                    WindowManager.instance.helper.OpenPurchaseWindow(613, WindowPriority.OverOtherWindows, null);
                else
                    WindowManager.instance.helper.OpenPurchaseWindow(sid, WindowPriority.OverOtherWindows, args);

                MiniGameManager.instance.OnMininGamePause();
            }

        }
    }

    void OnEnable()
    {
        // The label follows stock only while the button is enabled, and OnDisable removes the same
        // handler.
        Stock.OnStockUpdate += UpdateCount;
    }

    void OnDisable()
    {
        Stock.OnStockUpdate -= UpdateCount;
    }

}
