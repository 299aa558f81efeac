/*
 * Loading-screen step: waits one frame, resets Timer and UnitPool listeners, forces garbage
 * collection, waits a second frame, then loads the scene named by TravelManager.LoadSid.
 */
using System;
using System.Collections;
using SaveManagerNamespace;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadLevel : MonoBehaviour
{
    private static LoadLevel _instance;

    public static LoadLevel instance {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<LoadLevel>();
            }
            return _instance;
        }
    }

    IEnumerator Start()
    {
        yield return null;
        Debug.Log("-----------------\nClean memory leak");

        Timer.Reset();
        UnitPool.ResetListeners();
        GC.Collect();

        // The extra frame separates the collection from the start of the next scene load.
        yield return null;
        SceneManager.LoadScene(TravelManager.LoadSid);
    }
}
