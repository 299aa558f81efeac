/*
 * Implements the input interface with mouse button 0. Down and up are true only in the frame of
 * the change, while GetStatus reports whether the button is held.
 */
using UnityEngine;

public class MouseController : IInputController
{
    public Vector3 InputPosition
    {
        get { return Input.mousePosition; }
    }

    public bool GetDown
    {
        get { return Input.GetMouseButtonDown(0); }
    }

    public bool GetUp
    {
        get { return Input.GetMouseButtonUp(0); }
    }

    public bool GetStatus { get { return Input.GetMouseButton(0);} }
}
