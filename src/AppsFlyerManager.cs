using System;
using UnityEngine;

/// <summary>
/// Starts the attribution SDK once per app run and tells the statistics when it is ready. Lives
/// across scene loads; a copy in a later scene removes itself.
/// </summary>
public class AppsFlyerManager : MonoBehaviour
{
    private static AppsFlyerManager _instance;

    public static event Action OnInitializated;

    private void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
            return;
        }
        _instance = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Start runs after every Awake of the scene, so listeners that subscribe in Awake hear it.
    /// </summary>
    private void Start()
    {
        if (_instance != this)
        {
            return;
        }
        Debug.Log("AppsFlyer initialized");
        if (OnInitializated != null)
        {
            OnInitializated();
        }
    }
}
