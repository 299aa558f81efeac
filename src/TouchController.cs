/*
 * Implements the input interface with touches, following one finger and deriving press and release
 * from changes in touch count. Values are recomputed at most once per frame, on the first query,
 * so every read in a frame agrees.
 */
using UnityEngine;

public class TouchController : IInputController
{
    private bool flagIsCurrentFinger;
    /// <summary>
    /// The tracked finger and position are static and shared by all instances. The frame and count
    /// fields belong to each instance.
    /// </summary>
    private static int currentFingerID = -1;
    private static Vector3 cursorPositionVector;

    private int fingerCountBefore;
    private bool mouseDownFlag;
    private bool mouseUpFlag;

    private int currentFrame;

    public Vector3 InputPosition
    {
        get
        {
            CheckController();
            return cursorPositionVector;
        }
    }

    public bool GetDown
    {
        get
        {
            CheckController();
            return mouseDownFlag;
        }
    }

    public bool GetUp
    {
        get
        {
            CheckController();
            return mouseUpFlag;
        }
    }

    public bool GetStatus
    {
        // Reads Input directly, without the per-frame recalculation.
        get { return Input.touchCount > 0;}
    }

    private void CheckController()
    {
        if(currentFrame != Time.frameCount)
        {
            RecalculateTouches();
            RecalculateStatus();
            currentFrame = Time.frameCount;
        }
    }

    private void RecalculateTouches()
    {
        flagIsCurrentFinger = false;
        if (Input.touchCount > 0)
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                // Keeps following the tracked finger while it touches. If it lifts, the first
                // touch in the list is adopted instead.
                if (Input.touches[i].fingerId == currentFingerID)
                {
                    flagIsCurrentFinger = true;
                    cursorPositionVector = Input.touches[i].position;
                    return;
                }
            }

            if (!flagIsCurrentFinger)
            {
                currentFingerID = Input.touches[0].fingerId;
                cursorPositionVector = Input.touches[0].position;
            }
        }
        else
        {
            // With no touches the finger is cleared, but the position keeps its last value.
            currentFingerID = -1;
        }
    }

    private void RecalculateStatus()
    {
        mouseDownFlag = false;
        mouseUpFlag = false;

        int fingerCountCurrent = Input.touchCount;

        // Edges depend only on the touch count. For counts 0 to 1 down is true, 1 to 2 changes
        // nothing, and 2 to 0 sets up.
        if(fingerCountCurrent > 0 && fingerCountBefore == 0)
        {
            mouseDownFlag = true;
        }

        if(fingerCountCurrent == 0 && fingerCountBefore > 0)
        {
            mouseUpFlag = true;
        }

        fingerCountBefore = fingerCountCurrent;
    }
}
