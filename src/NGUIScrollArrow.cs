/*
 * Shows or hides the previous and next arrow buttons of an NGUI scroll bar, and moves the bar when
 * the arrows are pressed.
 */
using UnityEngine;

public class NGUIScrollArrow : MonoBehaviour
{
    [SerializeField]
    private UIButton PreviousButton;

    [SerializeField]
    private UIButton NextButton;

    [SerializeField]
    private UIScrollBar ScrollBar;

    private int count;
    public int MaxCount = 4;

    /// <summary>
    /// Setting Count resets the arrows. At or below MaxCount both hide. Above it only Next shows,
    /// and the bar returns to 0.
    /// </summary>
    public int Count
    {
        get
        {
            return count;
        }
        set
        {
            count = value;
            if(value <= MaxCount)
            {
                NGUITools.SetActive(PreviousButton.gameObject, false);
                NGUITools.SetActive(NextButton.gameObject, false);
            }
            else
            {
                NGUITools.SetActive(PreviousButton.gameObject, false);
                NGUITools.SetActive(NextButton.gameObject, true);
                ScrollBar.value = 0;
            }
        }
    }

    public void OnScrollBarChange(UIScrollBar s)
    {
        float val = s.value;

        if(Count <= MaxCount)
        {
            return;
        }
        // Thresholds use n = Count + MaxCount. With Count 8 and MaxCount 4, n is 12, so Previous
        // hides below about 0.093 and Next above about 0.887. Between those values both arrows
        // show.
        float n = Count + MaxCount;

        if(val < 1 / n + 0.01f)
        {
            NGUITools.SetActive(PreviousButton.gameObject, false);
        }
        else if(val > 1 / n * (n - 1) - 0.03f)
        {
            NGUITools.SetActive(NextButton.gameObject, false);
        }
        else if(Count > 4)
        {
            NGUITools.SetActive(PreviousButton.gameObject, true);
            NGUITools.SetActive(NextButton.gameObject, true);
        }
    }

    /// <summary>
    /// Each press moves by 1/(Count - MaxCount): Count 8 with MaxCount 4 gives steps of 0.25.
    /// </summary>
    public void PressLeft()
    {
        ScrollBar.value -= 1f / (Count - MaxCount);
    }

    public void PressRight()
    {
        ScrollBar.value += 1f / (Count - MaxCount);
    }
}
