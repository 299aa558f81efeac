/*
 * Turns NGUI press and release events on this object into slingshot ClickDown and ClickUp calls.
 */
using UnityEngine;

public class DuckShooterOnPressButton : MonoBehaviour
{
    [SerializeField]
    private DuckShooterSlingshot slingshot;

    private void OnPress(bool isPressed)
    {
        if (isPressed)
        {
            slingshot.ClickDown();
        } else
        {
            slingshot.ClickUp();
        }
    }
}
