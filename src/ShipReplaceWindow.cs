/*
 * Lets the player choose how many units of one item to move between the stock and the ship hold,
 * then hands the count to ShipWindow. Initialization splits the available count into a moved part,
 * starting at 1, and a remaining part. AddReplaceCount and TakeReplaceCount shift units between
 * these two parts within the limits. Replace passes the result to ShipWindow and closes, and
 * closing always calls ShipWindow.ReturnItem.
 */
using System.Collections;
using UnityEngine;

public class ShipReplaceWindow : Window
{
    public ShipWindow shipWindow;
    public UILabel windowTitle;
    public UI2DSprite sprite;
    public UILabel itemTitle;
    public UILabel itemHaveLabel;
    public UILabel itemReplaceLabel;
    public GameObject replaceButton;
    public GameObject arrow;

    private bool toShipHold;
    private int sid;
    /// <summary>
    /// haveCount + replaceCount always equals the count passed to Initialization.
    /// </summary>
    private int haveCount;
    private int replaceCount;
    public int count1 = 1;
    public int count10 = 10;

    private void Start()
    {
        shipWindow = WindowManager.instance.GetWindow(WindowUtility.shipWindow) as ShipWindow;
    }

    /// <summary>
    /// Initialization can run from OpenWindow before Start has cached shipWindow, so the lookup is
    /// repeated when it is null. A count of 1 leaves nothing to choose, so the single unit is moved
    /// at once without filling in the UI.
    /// </summary>
    public void Initialization(bool toShipHold, int sid, int count)
    {
        this.toShipHold = toShipHold;

        this.sid = sid;
        haveCount = count - 1;
        replaceCount = 1;
        if (shipWindow == null)
        {
            shipWindow = WindowManager.instance.GetWindow(WindowUtility.shipWindow) as ShipWindow;
        }
        if (count == 1)
        {
            Replace();
            return;
        }

        sprite.sprite2D = SpriteManager.instance.GetSprite(sid);
        SpriteManager.MakeSpritePerfect(sprite, 100, 100);
        itemTitle.text = Lang.GetTitle(sid);
        const string title = "flash:1382952379775";
        windowTitle.text = Lang.localeDictionary[title];
        itemHaveLabel.text = haveCount.ToString();
        itemReplaceLabel.text = replaceCount.ToString();
        if (toShipHold)
        {
            // The arrow points one way for stock to hold (90°) and the other way for hold to stock
            // (-90°).
            arrow.transform.localEulerAngles = new Vector3(0f, 0f, 90f);
        }
        else
        {
            arrow.transform.localEulerAngles = new Vector3(0f, 0f, -90f);
        }
    }

    /// <summary>
    /// Capacity is checked against the destination only: backpack limits when moving into the hold,
    /// stock limits otherwise. For example, a limit of 20, value 15, replaceCount 2 and a request
    /// of 10 gives canAdd 3, so only 3 are added. A request above haveCount recurses with
    /// haveCount, so +10 with 3 left adds those 3.
    /// </summary>
    public void AddReplaceCount(int count)
    {
        SoundManager.Instance.PlaySingle("Click");
        if (haveCount >= count)
        {
            if (toShipHold)
            {
                if (Stock.instance.backPackLimit < Stock.instance.backPackValue + replaceCount + count)
                {
                   var canAdd = Stock.instance.backPackLimit - Stock.instance.backPackValue - replaceCount;
                    if(canAdd > 0)
                    {
                        count = canAdd;
                    } else
                    {
                        return;
                    }
                }
            }
            else if (Stock.instance.stockLimit < Stock.instance.stockValue + replaceCount + count)
            {
                var canAdd = Stock.instance.stockLimit - Stock.instance.stockValue - replaceCount;
                if (canAdd > 0)
                {
                    count = canAdd;
                }
                else
                {
                    return;
                }
            }

            replaceCount += count;
            haveCount -= count;
            itemHaveLabel.text = haveCount.ToString();
            itemReplaceLabel.text = replaceCount.ToString();
        }
        else
        {
            if (haveCount == 0)
            {
                return;
            }
            AddReplaceCount(haveCount);
        }
    }

    /// <summary>
    /// replaceCount never drops below 1. For example, taking 10 with replaceCount 5 recurses with
    /// 4, leaving 1 to move.
    /// </summary>
    public void TakeReplaceCount(int count)
    {
        SoundManager.Instance.PlaySingle("Click");
        if (replaceCount > count)
        {
            replaceCount -= count;
            haveCount += count;
            itemHaveLabel.text = haveCount.ToString();
            itemReplaceLabel.text = replaceCount.ToString();
        }
        else
        {
            if (replaceCount == 1)
            {
                return;
            }
            count = replaceCount - 1;
            TakeReplaceCount(count);
        }
    }

    public void Replace()
    {
        SoundManager.Instance.PlaySingle("Click");
        if (toShipHold)
        {
            shipWindow.AddToShipHoldFromStock(sid, replaceCount);
        }
        else
        {
            shipWindow.AddToStockFromShipHold(sid, replaceCount);
        }
        CloseWindow(false);
    }

    public override void OpenWindow(int id, Hashtable contentParams)
    {
        base.OpenWindow(id);
        iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.3f));
        Initialization((bool)contentParams["toShipHold"], (int)contentParams["sid"], (int)contentParams["count"]);
    }

    /// <summary>
    /// ReturnItem runs on every close, including the close from Replace, after the base close and
    /// before the scale reset.
    /// </summary>
    public override void CloseWindow(bool CascadeClose = false)
    {
        base.CloseWindow(CascadeClose);
        shipWindow.ReturnItem();
        if (transform.localScale.x < 1f)
        {
            transform.localScale = Vector3.one;
        }
    }
}
