/*
 * Shows or hides the previous and next arrow buttons, calling SetActive only when a button's
 * active-in-hierarchy state differs from the one asked for.
 */
using UnityEngine;

public class UIScrollArrows : MonoBehaviour
{
    public UIButton PreviousButton;
    public UIButton NextButton;

    public void HideLeft()
    {
        if (PreviousButton.gameObject.activeInHierarchy)
            PreviousButton.gameObject.SetActive(false);
    }

    public void HideRight()
    {
        if (NextButton.gameObject.activeInHierarchy)
            NextButton.gameObject.SetActive(false);
    }

    public void ShowLeft()
    {
        // A button hidden only because its parent is inactive still counts as hidden here, so it
        // gets set active itself.
        if (!PreviousButton.gameObject.activeInHierarchy)
            PreviousButton.gameObject.SetActive(true);
    }

    public void ShowRight()
    {
        if (!NextButton.gameObject.activeInHierarchy)
            NextButton.gameObject.SetActive(true);
    }
}
