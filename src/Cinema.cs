/*
 * Opens the rewarded-video window for this building when an ad is ready and the speed-up limit
 * allows it. It caches the building's daily reward counts and first attempt time, which
 * RefreshRewardedMaterialsCounts hands back to the ads manager.
 */
using System.Collections.Generic;
using UnityAds;
using UnityEngine;

public class Cinema : Unit
{
    public int firstAttemptTime;
    public Dictionary<int, int> rewardedMaterialsCounts;

    public override void Start()
    {
        base.Start();
    }

    public override void OpenWindow()
    {
        var thisAdManager = AdsManager.Instance;
        if (!thisAdManager.IsReady("rewardedVideo") || !thisAdManager.CanSpeedUPByLimit())
            return;

        AdsManager.RewardedMaterialsDailyCount rewardedMaterialsDailyCount =
        
            AdsManager.Instance.GetBuildingsRewardedMaterials(sid);
        rewardedMaterialsCounts =
            AdsManager.Instance.GetBuildingsRewardedMaterials(sid).rewardedMaterialsCounts;
        
        
        firstAttemptTime = rewardedMaterialsDailyCount.firstAttemptTime;
        var data = new System.Collections.Hashtable();
        
        // When the limit is reached a notice is queued first. The same Hashtable then gains the
        // sid and attempt time, so both windows share one object holding all four keys.
        if (AdsManager.Instance.IsLimitRiched)
        {
            data.Add("title", Lang.localeDictionary["flash:1494509097677"]);
            data.Add("message", Lang.localeDictionary["flash:1502369283430"]);
            WindowManager.instance.AddWindowToQueue(WindowUtility.simpleWindow, WindowPriority.High, data);
            
        }
        
        data.Add("unitSid",sid.ToString());
        data.Add("1stAttemptTime",firstAttemptTime.ToString());

       
        WindowManager.instance.AddWindowToQueue(WindowUtility.watchAddWindow, WindowPriority.Normal, data);
    }

    public void RefreshRewardedMaterialsCounts()
    {
        AdsManager.Instance.RefreshUnitsGivingAdvertising(sid,firstAttemptTime,rewardedMaterialsCounts);
    }
}
