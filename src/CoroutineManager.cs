using UnityEngine;

/// <summary>
/// Runs coroutines for static helpers that have no object of their own. It lives through scene
/// loads and is created on first use.
/// </summary>
public class CoroutineManager : MonoBehaviour
{
    private static CoroutineManager _instance;

    public static CoroutineManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<CoroutineManager>();
                if (_instance == null)
                {
                    var go = new GameObject("CoroutineManager");
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<CoroutineManager>();
                }
            }
            return _instance;
        }
    }
}
