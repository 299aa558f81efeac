/*
 * A static facade that forwards position, press and release queries to one TouchController,
 * created when the type is first used.
 */
using UnityEngine;

public class InputController
{
    private static IInputController currentController = new TouchController();
    public static Vector3 InputPosition
    {
        get { return currentController.InputPosition; }
    }

    public static bool GetDown
    {
        get { return currentController.GetDown; }
    }

    public static bool GetUp
    {
        get { return currentController.GetUp; }
    }
}
