/*
 * Shows the tooltip for the bound booster's sid once a press is held for 0.3 seconds, and hides it
 * on release. The coroutine is stopped before each start, so repeated presses restart the delay
 * instead of stacking.
 */
using UnityEngine;
using System.Collections;

public class DuckShooterBoosterTip : MonoBehaviour
{
    public DuckShooterBooster shopItem;
    public GameObject BoundParent;

    protected void OnPress(bool pressed)
    {
        if (pressed)
        {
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

        // The tooltip anchor is BoundParent's grandparent, so that hierarchy depth must exist.
        ToolTipManager.instance.ShowToolTipBySidAutoDescription(
          BoundParent.transform.parent.parent.gameObject,
          shopItem.gameObject,
          shopItem.sid.ToString(),
          new Vector2(20, 75),
          new Vector2(1, 1)
        );
    }
}
