/*
 * Turns hover and press on this object into two shared static events. Entering or pressing raises
 * OnPressDelegate, and leaving or releasing raises OnUnpressDelegate. Any listener sees both the
 * same way.
 */
using UnityEngine;

public class ClickBlock : MonoBehaviour
{
    public delegate void clickBlockDelegate();

    public static event clickBlockDelegate OnPressDelegate;
    public static event clickBlockDelegate OnUnpressDelegate;

    private void OnHover(bool isOver)
    {
        if (isOver)
        {
            if(OnPressDelegate != null)
                OnPressDelegate();
        }
        else
        {
            if(OnUnpressDelegate != null)
                OnUnpressDelegate();
        }
    }

    private void OnPress(bool isDown)
    {
        if(isDown)
        {
            if(OnPressDelegate != null)
                OnPressDelegate();
        }
        else
        {
            if(OnUnpressDelegate != null)
                OnUnpressDelegate();
        }
    }

    /// <summary>
    /// Disabling raises the release event, so listeners are not left waiting for a release that
    /// never comes.
    /// </summary>
    public void OnDisable()
    {
        if(OnUnpressDelegate != null)
            OnUnpressDelegate();
    }
}
