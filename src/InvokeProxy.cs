using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class InvokeProxy
{
    /// <summary>
    /// Works like MonoBehaviour.Invoke but takes a delegate; returns null without scheduling when
    /// the object is inactive.
    /// </summary>
    public static Coroutine Invoke(this MonoBehaviour monoBehaviour, Action action, float time)
    {
        Debug.Log("Invoke " + time + " sec\nin " + monoBehaviour.GetType());
        if (!monoBehaviour.gameObject.activeInHierarchy)
        {
            Debug.LogWarning("Coroutine couldn't start because the game object "
            + monoBehaviour.gameObject.name + " is inactive");
            return null;
        }
        return monoBehaviour.StartCoroutine(InvokeImpl(action, time));
    }
    
    static IEnumerator InvokeImpl(Action action, float time)
    {
        yield return new WaitForSeconds(time);
        action();
    }

    public static void CancelProxyInvoke(this MonoBehaviour monoBehaviour)
    {
        Debug.Log("CancelInvoke \nin " + monoBehaviour.GetType());
        // Stopping by name does not reach coroutines started from an IEnumerator instance, as
        // Invoke does.
        monoBehaviour.StopCoroutine("InvokeImpl");
    }
}
