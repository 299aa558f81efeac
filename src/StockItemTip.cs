/*
 * While pressed, shows a tooltip for the linked stock item's sid, anchored to BoundParent's
 * grandparent, and hides it on release. Empty slots are ignored.
 */
using UnityEngine;

public class StockItemTip : MonoBehaviour
{
    public StockItem stockItem;

    public GameObject BoundParent;

    protected void OnPress(bool pressed)
    {
        if (stockItem.ItemData == null)
            return;

        if (pressed)
        {
            ToolTipManager.instance.ShowToolTipBySidAutoDescription(BoundParent.transform.parent.parent.gameObject, stockItem.gameObject, stockItem.ItemData.ItemSid.ToString(), new Vector2(20, 75f), new Vector2(1f, 1f));
        }
        else
        {
            ToolTipManager.instance.HideToolTip();
        }
    }
}
