/*
 * Shows one material of a collection as a tile with its name and owned count, dimmed when none is
 * in stock, and shows its tooltip on press.
 */
using UnityEngine;

public class CollectionItemElment : MonoBehaviour
{
    public UILabel elementNameLabel;
    public UILabel countLabel;
    public UI2DSprite itemSprite;

    [SerializeField]
    private UISprite backSprite;

    public int arr_ind;

    private bool _top;

    private int sid;
    private int count;

    public void Initialization(int sid, int arr_ind, bool top)
    {
        this.sid = sid;
        this.arr_ind = arr_ind;
        _top = top;
        itemSprite.sprite2D = SpriteManager.instance.GetSprite(sid);
        SpriteManager.MakeSpritePerfect(itemSprite, 94, 94);
        if (arr_ind == 0) backSprite.depth = -2;
        UpdateItem();
        SetLocales();
    }

    private void SetLocales()
    {
        elementNameLabel.text = Lang.GetTitle(sid);
    }

    public void UpdateItem()
    {
        if (Stock.instance.CheckMaterial(sid))
        {
            count = Stock.instance.GetMaterialCount(sid);
            // The count shows only when stock reports the material and it is above zero; otherwise
            // the label clears and the sprite drops to alpha 140 of 255.
            SetActive(count > 0);
        }
        else
        {
            SetActive(false);
        }
    }

    private void OnPress(bool isDown)
    {
        if (isDown)
        {
            // Tiles from index 3 on pass true as the tooltip's height flag; the tooltip stays up
            // for 60 seconds.
            var height = arr_ind > 2;
            int top = 34;
            ToolTipManager.instance.showTime = 60f;
            ToolTipManager.instance.ShowToolTipBySid(gameObject, sid.ToString(), Vector2.zero, Vector2.zero, height,
                _top, top);
        }
    }

    private void SetActive(bool value)
    {
        if (value)
        {
            countLabel.text = "x" + count;
            itemSprite.color = Color.white;
        }
        else
        {
            countLabel.text = string.Empty;
            itemSprite.color = new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, 140);
        }
    }

    private void OnEnable()
    {
        // Refreshes the count each time the tile reappears.
        UpdateItem();
    }
}
