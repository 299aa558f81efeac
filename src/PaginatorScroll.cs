/*
 * Keeps a scrolling strip of buttons centred on a chosen button, and shows the side arrows only
 * when there are more than 9 buttons.
 */
using UnityEngine;
using System.Collections.Generic;

public class PaginatorScroll : MonoBehaviour
{
    [SerializeField]
    private UIScrollView scroll;

    private List<GameObject> allButtonsObjects;
    private UICenterOnChild centerOnCh;
    private UIGrid grid;
    public GameObject leftArrow;
    public GameObject rightArrow;

    // Use this for initialization
    void Start()
    {
        centerOnCh = GetComponentInChildren<UICenterOnChild>();
        grid = scroll.GetComponentInChildren<UIGrid>();
    }

    /// <summary>
    /// Must run before UpdateButtonScroll, which reads this list.
    /// </summary>
    public void Initialization(List<GameObject> buttons)
    {
        allButtonsObjects = buttons;
    }

    /// <summary>
    /// With 9 buttons or fewer, the arrows hide and dragging is turned off. Otherwise left hides
    /// below 6 and right hides from Count - 4 up. buttonNumber is then clamped to 5..Count-4 and
    /// element buttonNumber - 1 is centred: with 12 buttons, 2 centres element 4 and 10 centres
    /// element 7.
    /// </summary>
    public void UpdateButtonScroll(int buttonNumber)
    {
        if(allButtonsObjects.Count <= 9)
        {
            NGUITools.SetActive(leftArrow, false);
            NGUITools.SetActive(rightArrow, false);

            if(scroll.enabled)
                scroll.enabled = false;

            return;
        }

        NGUITools.SetActive(leftArrow, true);
        NGUITools.SetActive(rightArrow, true);

        scroll.enabled = true;

        if(buttonNumber < 6)
        {
            NGUITools.SetActive(leftArrow, false);
        }
        else if(buttonNumber >= allButtonsObjects.Count - 4)
        {
            NGUITools.SetActive(rightArrow, false);
        }

        if(buttonNumber < 5)
        {
            buttonNumber = 5;
        }
        else if(buttonNumber > allButtonsObjects.Count - 4)
        {
            buttonNumber = allButtonsObjects.Count - 4;
        }

        centerOnCh.CenterOn(allButtonsObjects[ buttonNumber - 1 ].transform);
    }
}
