// Stand-in for NGUI's UICamera: the camera that draws the UI and the state of the current touch (no input is read here).
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public enum ControlScheme { Mouse, Touch, Controller }

    /// <summary>One pointer: how far it moved last frame and since it was pressed, and what it is over.</summary>
    public class MouseOrTouch
    {
        public Vector2 delta;
        public Vector2 totalDelta;
        /// <summary>The object under the pointer.</summary>
        public GameObject current;
    }

    private static readonly List<UICamera> list = new List<UICamera>();

    public static MouseOrTouch currentTouch;
    public static int currentTouchID = -100;
    public static ControlScheme currentScheme = ControlScheme.Touch;
    public static Vector3 lastWorldPosition = Vector3.zero;

    /// <summary>Camera of the first enabled UICamera, or null when there is none.</summary>
    public static Camera mainCamera
    {
        get
        {
            foreach (UICamera c in list)
                if (c != null && c.enabled) return c.GetComponent<Camera>();
            return null;
        }
    }

    protected virtual void OnEnable()
    {
        if (!list.Contains(this)) list.Add(this);
    }

    protected virtual void OnDisable()
    {
        list.Remove(this);
    }
}
