/*
 * Shows a tooltip about guest-action energy when the bar is pressed, and refreshes it once a
 * second for a minute. OnPress builds two texts, each starting with current energy over the limit.
 * CheckEnergy picks which text ToolTipManager shows. The onSecondTick coroutine then rewrites the
 * tooltip label from the cached base text each second.
 */
using UnityEngine;
using System.Collections;

public class PressTipOnGuestActionBar : MonoBehaviour
{
    [SerializeField]
    private GameObject window;
    private UILabel toolTipLabel;

    private string message;
    private string fullEnergyMessage;
    private string textTemp;
    private string leftTime;
    private int time;

    public void OnPress(bool isDown)
    {
        if(isDown)
        {
            ToolTipWindow tipWindow = null;

            // The second line of message is formatted with an empty argument; onSecondTick appends
            // the countdown to it later.
            message = Locale.Concat("flash:1504088146265", new string[] { GetCurrentGuestEnergy.ToString(), Stock.instance.guestActionsLimit.ToString()}) + "\n" + Locale.Concat("flash:1503913759841", new string[]{string.Empty});
            fullEnergyMessage = Locale.Concat("flash:1504088146265", new string[] { GetCurrentGuestEnergy.ToString(), Stock.instance.guestActionsLimit.ToString()}) + "\n" + Lang.localeDictionary["flash:1505230147533"];
            tipWindow = CheckEnergy();

            toolTipLabel = tipWindow.GetComponentInChildren<UILabel>();
            // The base text is kept so each tick appends the time to it afresh, not to the
            // previous tick's result.
            textTemp = toolTipLabel.text;
            StartCoroutine(onSecondTick());
        }
    }

    /// <summary>
    /// The full-energy text shows at or above the limit, or when some energy is left and
    /// isStilNotTomorrow is false; otherwise message shows. The first and last tests cover every
    /// value, so one branch always runs.
    /// </summary>
    private ToolTipWindow CheckEnergy()
    {
        ToolTipWindow tipWindow = null;
        if(GetCurrentGuestEnergy == Stock.instance.guestActionsLimit || GetCurrentGuestEnergy > Stock.instance.guestActionsLimit)
        {
            tipWindow = ToolTipManager.instance.ShowToolTipMessage(window.gameObject, this.gameObject, fullEnergyMessage, Vector2.one, new Vector2(0f, 50f), true, true);
        }
        else if(GetCurrentGuestEnergy > 0 && !GuestActionsInformer.isStilNotTomorrow)
        {
            tipWindow = ToolTipManager.instance.ShowToolTipMessage(window.gameObject, this.gameObject, fullEnergyMessage, Vector2.one, new Vector2(0f, 50f), true, true);
        }
        else if(GetCurrentGuestEnergy < Stock.instance.guestActionsLimit)
        {
            tipWindow = ToolTipManager.instance.ShowToolTipMessage(window.gameObject, this.gameObject, message, Vector2.one, new Vector2(0f, 50f), true, true);
        }
        return tipWindow;
    }

    /// <summary>
    /// Runs 60 times, one second apart. leftTime gets minutes and zero-padded seconds, e.g. 125
    /// becomes 2:05. The label gets the timeToDays text only while energy is below the limit and
    /// isStilNotTomorrow is true.
    /// </summary>
    IEnumerator onSecondTick()
    {
        for(int i = 0; i < 60; i++)
        {
            time = GuestActionsInformer.leftTime;
            string minutes = (time / 60).ToString();
            string seconds = time % 60 > 9 ? (time % 60).ToString() : "0" + time % 60;
            leftTime = minutes + ":" + seconds;

            if(GetCurrentGuestEnergy == Stock.instance.guestActionsLimit || GetCurrentGuestEnergy > Stock.instance.guestActionsLimit)
            {
                toolTipLabel.text = textTemp;
            }
            else if(!GuestActionsInformer.isStilNotTomorrow)
            {
                toolTipLabel.text = textTemp;
            }
            else
            {
                toolTipLabel.text = textTemp + TimeConverter.timeToDays(time);
            }
            yield return new WaitForSeconds(1.0f);
        }
    }

    /// <summary>
    /// Energy counts stocked GUEST_ACTIONS plus freeGuestAction.
    /// </summary>
    int GetCurrentGuestEnergy
    {
        get { return Stock.instance.GetMaterialCount(Stock.GUEST_ACTIONS) + Stock.instance.freeGuestAction; }
    }
}
