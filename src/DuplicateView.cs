using UnityEngine;

/// <summary>
/// Hints shown while tiles are placed from the shop: where to put the first one, that more can be
/// dragged out before the final confirm, and to confirm.
/// </summary>
public class DuplicateView : MonoBehaviour
{
    public enum TutorialTextType
    {
        FirstPlace,
        FinalPlace,
        Confirm
    }

    [SerializeField]
    private GameObject firstPlaceText;
    [SerializeField]
    private GameObject finalPlaceText;
    [SerializeField]
    private GameObject confirmText;

    /// <summary>
    /// Showing one hint hides the others; hiding touches only the named one.
    /// </summary>
    public void EnableDisableTutorialText(bool enable, TutorialTextType type)
    {
        if (enable)
        {
            SetActive(firstPlaceText, false);
            SetActive(finalPlaceText, false);
            SetActive(confirmText, false);
        }

        SetActive(GetText(type), enable);
    }

    private GameObject GetText(TutorialTextType type)
    {
        switch (type)
        {
            case TutorialTextType.FirstPlace:
                return firstPlaceText;
            case TutorialTextType.FinalPlace:
                return finalPlaceText;
            default:
                return confirmText;
        }
    }

    private static void SetActive(GameObject text, bool active)
    {
        if (text != null)
            text.SetActive(active);
    }
}
