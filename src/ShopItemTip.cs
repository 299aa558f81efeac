/*
 * Shows the item's tooltip after a 0.3 second press on a filled shop cell and hides it on release,
 * so a quick tap shows none.
 */
using System.Collections;
using UnityEngine;

public class ShopItemTip : MonoBehaviour
{
    public ShopItem shopItem;
    public GameObject BoundParent;

    protected void OnPress(bool pressed)
    {
        if (shopItem.ItemData == null)
        {
            return;
        }

        if (pressed)
        {
            // Stopping first leaves only one pending ShowTip. The string form lets StopCoroutine
            // find it.
            StopCoroutine("ShowTip");
            StartCoroutine("ShowTip");
        }
        else
        {
            StopCoroutine("ShowTip");
            ToolTipManager.instance.HideToolTip();
        }    
    }

    private IEnumerator ShowTip()
    {
        yield return new WaitForSeconds(0.3f);

        ToolTipManager.instance.ShowToolTipBySidAutoDescription(
            BoundParent.transform.parent.parent.gameObject, 
            shopItem.gameObject, 
            shopItem.ItemData.ItemSid.ToString(), 
            new Vector2(20, 75), 
            new Vector2(1, 1));
    }
}
