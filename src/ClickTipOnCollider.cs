/*
 * Shows a tooltip when a collider is held down for at least 0.3 seconds, and hides it again on
 * release. Either Initialization or InitializationPhoto must be called first; they store the
 * window and the content that the tooltip calls need. OnPress starts the ShowTip coroutine on
 * press. ShowTip waits, then picks one of the lock, photo (plain message) or sid-based tips.
 * Releasing before the delay ends stops the coroutine, so a quick tap never shows a tip.
 */
using UnityEngine;
using System.Collections;

public class ClickTipOnCollider : MonoBehaviour
{
    public bool isPhoto;
    public bool isLock;
    private int sid;
    private string message;
    private GameObject window;
    private bool needDescription;
    private bool widely;
    private Transform tipParent;
    /// <summary>
    /// Character size passed to the sid tooltips when the wide layout is not chosen; 12 unless
    /// changed through CharSizeTall.
    /// </summary>
    private int charSizeTall = 12;
    private Coroutine showTipRoutine;
    public int CharSizeTall
    {
        get
        {
            return charSizeTall;
        }
        set
        {
            charSizeTall = value;
        }
    }
    
    public void Initialization(GameObject callWindow, int sid, bool needDescription = false, bool widely = false, Transform tipParent = null)
    {
        window = callWindow;
        this.sid = sid;
        this.needDescription = needDescription;
        this.widely = widely;
        isPhoto = false;
        // Without an explicit parent the tip is anchored to this object, so ShowPressTip can
        // always dereference tipParent.
        this.tipParent = tipParent != null ? tipParent : transform;
    }

    public void InitializationPhoto(GameObject callWindow, string message)
    {
        window = callWindow;
        this.message = message;
        // The photo path uses only window and message, so sid, needDescription and tipParent are
        // left as they were.
        isPhoto = true;
    }
    
    void OnPress(bool isDown)
    {
        if (isDown)
        {
            // A new press restarts the delay, so only one pending ShowTip coroutine exists at a
            // time.
            if (showTipRoutine != null)
            {
                StopCoroutine(showTipRoutine);
            }
            showTipRoutine = StartCoroutine(ShowTip());
        }
        else
        {
            if (showTipRoutine != null)
            {
                StopCoroutine(showTipRoutine);
                showTipRoutine = null;
            }
            // The tooltip is hidden on every release, including when the delayed coroutine never
            // got to show anything.
            ToolTipManager.instance.HideToolTip();
            if (isLock)
            {
                ShowLockTip(false);
            }
        }
    }

    IEnumerator ShowTip()
    {
        yield return new WaitForSeconds(0.3f);
        // Lock takes priority over photo, and photo over the sid tip.
        if (isLock)
        {
            ShowLockTip(true);
        }
        else if (isPhoto)
        {
            ShowNameTip();
        }
        else
        {
            ShowPressTip();
        }
    }

    private void ShowNameTip()
    {
        ToolTipManager.instance.showTime = 60f;
        ToolTipManager.instance.ShowToolTipMessage(window, gameObject, message, Vector2.one, new Vector2(-20, 50), false, false);
    }

    private void ShowLockTip(bool press)
    {
    }
    
    private void ShowPressTip()
    {
        // A sid of 0 means no content was assigned, so nothing is shown.
        if (sid == 0)
        {
            return;
        }
        if (needDescription)
        {
            // The two description branches differ only in character size: 30 for the wide layout,
            // charSizeTall otherwise.
            if (widely)
            {
                ToolTipManager.instance.showTime = 60f;
                ToolTipManager.instance.ShowToolTipBySidAuto(window, tipParent.gameObject, sid.ToString(), Vector2.one, new Vector2(0.0f, 20.0f), true, 30, false);
            }
            else
            {
                ToolTipManager.instance.showTime = 60f;
                ToolTipManager.instance.ShowToolTipBySidAuto(window, tipParent.gameObject, sid.ToString(), Vector2.one, new Vector2(0.0f, 20.0f), true, charSizeTall, false);
            }
        }
        else
        {
            ToolTipManager.instance.showTime = 60f;
            // Without a description the tip sits higher, offset 50 instead of 20, and the
            // description flag is false.
            ToolTipManager.instance.ShowToolTipBySidAuto(window, tipParent.gameObject, sid.ToString(), Vector2.one, new Vector2(-0.0f, 50.0f), false, charSizeTall, false);
        }
    }
}
