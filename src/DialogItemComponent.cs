/*
 * Moves one dialog bubble between fixed vertical positions with iTween, each move using a
 * PositionAndTime entry from the inspector. Initialize fills the bubble's view from a
 * DialogItemDTO; GoOutOfWindow also destroys the bubble once its tween finishes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DialogItemComponent : MonoBehaviour
{
    [SerializeField]
    private DialogItemView view;
    /// <summary>
    /// Indexed by move: 0 bottom, 1 top, 2 out of window, 3 center; at least four entries are
    /// needed.
    /// </summary>
    [SerializeField]
    private List<PositionAndTime> tweens;
    [SerializeField]
    private float xPosition;

    public void Initialize(DialogItemDTO dialogItemData)
    {
        if (dialogItemData == null)
        {
            throw new ArgumentNullException("DialogItemComponent! DialogItemData is null");
        }

        view.SetCharacterIco(dialogItemData.CharacterSpriteName);
        view.SetDialogText(Lang.localeDictionary[dialogItemData.DialogText]);
    }

    public void GoToScreenBottom()
    {
        // All moves are local and keep the same x, so only the height changes.
        iTween.MoveTo(gameObject, 
            iTween.Hash("y", tweens[0].position, "x", xPosition, "time", tweens[0].time, "islocal", true));
    }

    public void GoToScreenTop()
    {
        iTween.MoveTo(gameObject,
            iTween.Hash("y", tweens[1].position, "x", xPosition, "time", tweens[1].time, "islocal", true));
    }

    public void GoOutOfWindow()
    {
        iTween.MoveTo(gameObject,
            iTween.Hash(
                "y", tweens[2].position,
                "x", xPosition,
                "time", tweens[2].time,
                "islocal", true,
                "oncomplete", "DestroySelf")
        );
    }

    public void GoToCenter()
    {
        iTween.MoveTo(gameObject,
            iTween.Hash("y", tweens[3].position, "x", xPosition, "time", tweens[3].time, "islocal", true));
    }

    private void DestroySelf()
    {
        NGUITools.Destroy(gameObject);
    }
}
