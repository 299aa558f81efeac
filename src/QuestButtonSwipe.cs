/*
 * Turns a horizontal drag on this object into opening or closing the quest window, and ignores
 * input during the teach phase. A coroutine counts the hold time from press to release. A release
 * between 0.1 and 1.5 seconds after the press, with more than .25 pixels of horizontal travel,
 * opens the window on a rightward drag and closes it on a leftward one.
 */
using UnityEngine;
using System.Collections;

public class QuestButtonSwipe : MonoBehaviour {
    private float time = 0;
    private Vector3 tempPos;
    public void OnPress(bool pressed) {
        if (WorldManager.instance != null) {
            if (WorldManager.instance.IsTeachPhase == true) {
                return;
            }
        }
        if (pressed) {
            time = 0f;
            tempPos = Input.mousePosition;
            // Started by name so the release branch can stop it with the same string.
            StartCoroutine("NotchTime");
        }
        else {
            StopCoroutine("NotchTime");

            // Releases under 0.1 seconds count as taps, not swipes.
            if (time < 0.1f) return;
            float x = Input.mousePosition.x - tempPos.x;
            // 판정거리
            if (time < 1.5f && Mathf.Abs(x) > .25f) {
                if (x > 0) {
                    // Stops an open window from being queued a second time.
                    if(WindowManager.instance.IsWindowOpen(WindowUtility.questWindow) == true)
                    {
                        return;
                    }
                    WindowManager.instance.AddWindowToQueue(WindowUtility.questWindow, WindowPriority.Normal,null);
                }
                else if (x < 0){
                    if (WindowManager.instance.IsWindowOpen(WindowUtility.questWindow) == true)
                    {
                        WindowManager.instance.GetWindow(WindowUtility.questWindow).CloseWindow(false);
                    }
                }
            }
        }
    }
    IEnumerator NotchTime() {
        while (true)
        {
            time += Time.deltaTime;
            yield return null;
        }
    }
}
