/*
 * Persists across scene loads and exposes analytics hooks. Each hook only writes a marker warning
 * to the Unity log.
 */
using UnityEngine;



public class GoogleStatistic : MonoBehaviour
{
    private void Awake()
    {
        DontDestroyOnLoad(this);
        SubscribeOnEventsForGoogleAnalitics();
    }

    private void SubscribeOnEventsForGoogleAnalitics()
    {
    }


    public void GAstat_LogPurchase(IAPBridge.OrderData purchaseData)
    {
        // Null purchase data returns before anything is logged.
        if (purchaseData == null) return;
        UnityEngine.Debug.LogWarning("-----------------Purchase");
    }

    public void GAstat_LevelAchived(int level)
    {
        UnityEngine.Debug.LogWarning("-----------------Level");
    }

    public void GAstat_CompletedTutorial()
    {
        UnityEngine.Debug.LogWarning("-----------------Tutorial");
    }

    public void GAstat_CompletedRegistrationFB()
    {
        UnityEngine.Debug.LogWarning("-----------------FB");
    }

    public void GAstat_SpentCredits(int gemsAmount)
    {
        UnityEngine.Debug.LogWarning("-----------------SpendCreds");
    }
}
