using System.Collections;
using UnityEngine;

/// <summary>
/// A sale window that shows the seconds left of its sale in leftTimeLabel, counts them down once a
/// second and closes when the sale is over.
/// </summary>
public abstract class SaleCountdownWindow : Window
{
    public UILabel leftTimeLabel;

    private int leftTime;

    /// <summary>
    /// Shows the time left and (re)starts the countdown; zero or less closes the window on the first
    /// tick.
    /// </summary>
    protected void StartCountdown(int secondsLeft)
    {
        leftTime = secondsLeft;
        leftTimeLabel.text = TimeConverter.timeToDays(leftTime);
        StopCoroutine("Check");
        StartCoroutine("Check");
    }

    public override void CloseWindow(bool CascadeClose = false)
    {
        StopCoroutine("Check");
        base.CloseWindow(CascadeClose);
    }

    private IEnumerator Check()
    {
        while (leftTime > 0)
        {
            leftTime--;
            leftTimeLabel.text = TimeConverter.timeToDays(leftTime);
            yield return new WaitForSeconds(1);
        }

        CloseWindow();
    }
}
