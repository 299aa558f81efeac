/*
 * Holds a pair of objects for one order slot, toggled as opposites by SetChecked, and applies one
 * sorting layer to every sprite beneath it.
 */
using UnityEngine;

public class TradeCheckMark : MonoBehaviour
{
    public GameObject checkedObject;

    public GameObject uncheckedObject;

    private bool isChecked;

    public void Start()
    {
    }

    public void SetChecked(bool isChecked)
    {
        this.isChecked = isChecked;
        updateState();
    }

    void updateState()
    {
        if (isChecked)
        {
            checkedObject.SetActive(true);
            uncheckedObject.SetActive(false);
        }
        else
        {
            checkedObject.SetActive(false);
            uncheckedObject.SetActive(true);
        }
    }
    public void SetSortLayer(string layerName, int order = 0)
    {
        SpriteRenderer[] sRenders = this.gameObject.GetComponentsInChildren<SpriteRenderer>();
        foreach (SpriteRenderer sr in sRenders)
        {
            sr.sortingLayerName = layerName;
            // Sets one above the given order, so these sprites draw over the renderer that order
            // came from.
            sr.sortingOrder = order + 1;
        }
    }
}
