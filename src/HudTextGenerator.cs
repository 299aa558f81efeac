/*
 * Spawns a floating HUD text at the current input position, tied to a target transform and drawn
 * in one fixed color. The SpriteRenderer overload only reads the renderer's sorting order and
 * forwards to the Transform overload. Both overloads return without doing anything when the target
 * is null.
 */
using UnityEngine;

public class HudTextGenerator
{
    public static void GenerateHudText(SpriteRenderer TargetSpriteRenterer, string Message, bool MoveUp = false)
    {
        if (TargetSpriteRenterer == null)
        {
            return;
        }

        int sortingOrder = TargetSpriteRenterer.sortingOrder;
        
        GenerateHudText(TargetSpriteRenterer.transform, Message, MoveUp, sortingOrder);
    }

    public static void GenerateHudText(Transform TargetTransform, string Message, bool MoveUp = false, int SortingOrder = 1)
    {
        if (TargetTransform == null)
        {
            return;
        }
        Color color = Colors.HexToColor("e1826dff");
        
        Vector3 mousePos  = InputController.InputPosition;
        // Sets the distance of 10 units in front of the main camera at which the screen point is
        // converted to world space.
        mousePos.z = 10f;

        // Offset in world units from the target to the input point, passed to HUDText as the start
        // position together with the target.
        Vector3 relativePos   = Camera.main.ScreenToWorldPoint(mousePos) - TargetTransform.position;
        Vector3 PositionToStart = relativePos;

        GameObject goText = HUDText.CreateTextUnparent(Message, SortingOrder, PositionToStart, TargetTransform, MoveUp);
        
        //Костылек///////////
        goText.transform.localPosition -= new Vector3(5, 0, 0);
        
        HUDText.SetTextParams(goText, color, 0.04f); 
    } 
}
