/*
 * Keeps at most two dialog bubbles on screen, a top one and a bottom one, created by
 * DialogItemFactory. Initialize clears any bubbles and centers the first line; each UpdateDialogs
 * call moves existing bubbles up and adds the new line at the bottom.
 */
using System;
using UnityEngine;

public class DialogWindowView : MonoBehaviour
{
    [SerializeField]
    private DialogItemFactory dialogItemFactory;

    private DialogItemComponent _firstItem;
    private DialogItemComponent _secondItem;

    private void DestroyDialogs()
    {
        if (_firstItem != null)
        {
            NGUITools.Destroy(_firstItem.gameObject);
        }

        if (_secondItem != null)
        {
            NGUITools.Destroy(_secondItem.gameObject);
        }

        _firstItem = null;
        _secondItem = null;
    }

    public void Initialize(DialogItemDTO dialogItem)
    {
        // Old bubbles are removed before the argument is checked.
        DestroyDialogs();

        if (dialogItem == null)
        {
            throw new ArgumentNullException("DialogWindowView! dialogItem is null");
        }

        _firstItem = dialogItemFactory.GetDialogItemComponent();
        _firstItem.Initialize(dialogItem);
        _firstItem.GoToCenter();
    }

    public void UpdateDialogs(DialogItemDTO dialogItem)
    {
        if (dialogItem == null)
        {
            throw new ArgumentNullException("DialogWindowView! dialogItem is null");
        }

        // The first update needs Initialize to have run, since it moves _firstItem.
        if (_secondItem == null)
        {
            // On the first update the centered bubble moves up and no bubble leaves.
            _firstItem.GoToScreenTop();
        }
        else
        {
            // The top bubble leaves and destroys itself when its tween ends; the bottom one takes
            // its place.
            _firstItem.GoOutOfWindow();
            _secondItem.GoToScreenTop();
            _firstItem = _secondItem;
        }

        // The new line always enters as the bottom bubble.
        _secondItem = dialogItemFactory.GetDialogItemComponent();
        _secondItem.Initialize(dialogItem);
        _secondItem.GoToScreenBottom();
    }
}
