/*
 * Extension methods that run an action after a delay on a MonoBehaviour's coroutine. A
 * per-behaviour counter lets every pending action of that behaviour be cancelled at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class InvokeProxy
{
    static readonly Dictionary<MonoBehaviour, int> cancelCounts = new Dictionary<MonoBehaviour, int>();

    public static Coroutine Invoke(this MonoBehaviour monoBehaviour, Action action, float time)
    {
        Debug.Log("Invoke " + time + " sec\nin " + monoBehaviour.GetType());
        // An inactive object cannot start coroutines, so no action is scheduled and the caller
        // gets null.
        if (!monoBehaviour.gameObject.activeInHierarchy)
        {
            Debug.LogWarning("Coroutine couldn't start because the game object "
            + monoBehaviour.gameObject.name + " is inactive");
            return null;
        }
        int cancelCount;
        // A behaviour with no entry reads as count 0.
        cancelCounts.TryGetValue(monoBehaviour, out cancelCount);
        return monoBehaviour.StartCoroutine(InvokeImpl(monoBehaviour, cancelCount, action, time));
    }
    
    static IEnumerator InvokeImpl(MonoBehaviour monoBehaviour, int cancelCount, Action action, float time)
    {
        yield return new WaitForSeconds(time);
        int nowCount;
        cancelCounts.TryGetValue(monoBehaviour, out nowCount);
        // The action runs only if no cancel happened during the wait. For example, an action
        // scheduled at count 0 is skipped once a cancel raises the count to 1. An action scheduled
        // after that captures 1 and still runs.
        if (nowCount == cancelCount)
            action();
    }

    public static void CancelProxyInvoke(this MonoBehaviour monoBehaviour)
    {
        Debug.Log("CancelInvoke \nin " + monoBehaviour.GetType());
        // Stopping by name does not reach coroutines started from an IEnumerator instance, as
        // Invoke does, so a scheduled action runs only if no cancel came since it was scheduled.
        int cancelCount;
        cancelCounts.TryGetValue(monoBehaviour, out cancelCount);
        cancelCounts[monoBehaviour] = cancelCount + 1;
    }
}
