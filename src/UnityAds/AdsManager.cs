/*
 * Initializes Unity Ads, shows ads with a single pending result callback, and caps finished ads
 * per day at ONE_DAY_LIMIT, keeping the counter and a reset checkpoint in PrefsManager. It also
 * keeps a per-unit list of rewarded-material counts, loaded from SceneGameData at start and handed
 * back through GetSaveData. Start loads that list and the daily limit, then starts a coroutine
 * that keeps calling Initialize until ads are ready. ShowAds stores the callback. HandleShowResult
 * calls it once, with true only when the ad finished, counts that view, then clears the callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;

namespace UnityAds
{
    public class AdsManager : MonoBehaviour, ISaveManager
    {
        public string currentGameId;

		[SerializeField] private string androidGameId = "YOUR_ANDROID_GAME_ID";
		[SerializeField] private string iosGameId = "YOUR_IOS_GAME_ID";
		[SerializeField] bool enableTestMode;
		public string videoType;
		public CallBackMethod callBackMethod;

		List<RewardedMaterialsDailyCount> UnitsGivingAdvertising = new List<RewardedMaterialsDailyCount> { };
		int timeChecpoint;

		public const int ONE_DAY_LIMIT = 5;
		const int CRAFT_TIME_MIN = 30;
		const int CRAFT_TIME_MAX = 600;
		int watchAddCounter;
		/// <summary>
		/// Every assignment saves the counter and recomputes the limit flag. The limit counts as
		/// reached once the counter is at least 5, so a counter of 4 still allows one more ad and 5
		/// blocks further ones.
		/// </summary>
		public int WatchAddCounter
		{
			get => watchAddCounter;
			set
			{
				watchAddCounter = value;
				SaveManagerNamespace.PrefsManager.SetObj(SaveManagerNamespace.PrefsTypes.WatchAddCounter, watchAddCounter);

				IsLimitRiched = watchAddCounter + 1 > ONE_DAY_LIMIT;
			}
		}

		public bool IsLimitRiched { get; set; }

		private static AdsManager _instance;

		public static AdsManager Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = FindObjectOfType<AdsManager>();
				}

				return _instance;
			}
		}

		void Start()
        {
			string gameId = androidGameId;
			currentGameId = gameId;

			if (string.IsNullOrEmpty(gameId))
			{
				Debug.LogError("Failed to initialize Unity Ads. Game ID is null or empty.");
			}
			else if (!Advertisement.isSupported)
			{
				Debug.LogWarning("Unable to initialize Unity Ads. Platform not supported.");
			}
			else if (Advertisement.isInitialized)
			{
				Debug.Log("Unity Ads is already initialized.");
			}
			else
			{
				Debug.Log(string.Format("Initialize Unity Ads using Game ID {0} with Test Mode {1}.", gameId, enableTestMode ? "enabled" : "disabled"));

				// The saved unit list and the daily limit are loaded only on this branch, before
				// the initialization coroutine starts.
				LoadUnitsGivingAdvertisingFromSaves();
				LoadOneDayLimit();

				StartCoroutine(StartShow(gameId));
			}
			
			// Runs on every branch, applying the WatchAddCounter setter's formula to the stored
			// counter.
			IsLimitRiched = (int)SaveManagerNamespace.PrefsManager.GetObj(SaveManagerNamespace.PrefsTypes.WatchAddCounter) + 1 > ONE_DAY_LIMIT;
		}
		#region saveManager
		void LoadUnitsGivingAdvertisingFromSaves()
		{
			UnitsGivingAdvertising = SceneGameData.instance.LoadAdvertising();
		}
		#endregion

		#region adsLimits
		void LoadOneDayLimit()
		{
			timeChecpoint = (int)SaveManagerNamespace.PrefsManager.GetObj(SaveManagerNamespace.PrefsTypes.AdsTimeCheckPoint);
			WatchAddCounter = (int)SaveManagerNamespace.PrefsManager.GetObj(SaveManagerNamespace.PrefsTypes.WatchAddCounter);
			// A checkpoint of 0, or one already passed, resets the counter, clears each unit's
			// rewarded counts and stores tomorrow's time as the next checkpoint.
			if (timeChecpoint == 0 || UnixTime.instance.GetNowTime() > timeChecpoint)
			{
				WatchAddCounter = 0;
				IsLimitRiched = false;
				SaveManagerNamespace.PrefsManager.SetObj(SaveManagerNamespace.PrefsTypes.AdsTimeCheckPoint, UnixTime.instance.GetTommorowTime());
				ResetBuildingsRewardedMaterials();
			}
		}
		public bool CanSpeedUpByTime(int craftTime)
		{
			// Both bounds are exclusive: 30 and 600 return false, while 31 and 599 return true.
			if(craftTime>CRAFT_TIME_MIN && craftTime < CRAFT_TIME_MAX)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		public bool CanSpeedUPByLimit()
        {
			return IsLimitRiched == false;
        }
		#endregion

		#region building rewarded materials data
		[Serializable]
		public class RewardedMaterialsDailyCount
		{
			public int unitSID;
			public int firstAttemptTime;
			public Dictionary<int, int> rewardedMaterialsCounts;

			public RewardedMaterialsDailyCount(int unitSid)
			{
				unitSID = unitSid;
				firstAttemptTime = 0;
				rewardedMaterialsCounts = new Dictionary<int, int>();
			}
			public RewardedMaterialsDailyCount(int unitSid, int firstAttemptTime, Dictionary<int, int> matSidcounts)
			{
				unitSID = unitSid;
				this.firstAttemptTime = firstAttemptTime;
				rewardedMaterialsCounts = matSidcounts;
			}
		}
		/// <summary>
		/// Appends without checking for an existing entry; lookups by sid use the first match.
		/// </summary>
		public void AddAdvertisingData(int sid)
		{
			UnitsGivingAdvertising.Add(new RewardedMaterialsDailyCount(sid));
		}
		/// <summary>
		/// Replaces each matching entry with a new object, so references returned earlier by
		/// GetBuildingsRewardedMaterials are no longer part of the list. An unknown sid changes
		/// nothing.
		/// </summary>
		public void RefreshUnitsGivingAdvertising(int unitSid,int firstAttemptTime ,Dictionary<int, int> matSidcounts)
		{
			for (int i = 0; i < UnitsGivingAdvertising.Count; i++)
			{
				if (UnitsGivingAdvertising[i].unitSID == unitSid)
				{
					UnitsGivingAdvertising[i] = new RewardedMaterialsDailyCount(unitSid, firstAttemptTime, matSidcounts);
				}
			}
		}
		public void SetAdvertisingDataFirstAttemptTime(int sid, int firstAttemptTime)
		{
			foreach (RewardedMaterialsDailyCount data in UnitsGivingAdvertising)
			{
				if (data.unitSID == sid)
				{
					data.firstAttemptTime = firstAttemptTime;
					return;
				}
			}
			// An unknown sid gets a new entry with the first-attempt time passed in.
			UnitsGivingAdvertising.Add(new RewardedMaterialsDailyCount(sid, firstAttemptTime, new Dictionary<int, int>()));
		}
		public RewardedMaterialsDailyCount GetBuildingsRewardedMaterials(int sid)
		{
			foreach(RewardedMaterialsDailyCount data in UnitsGivingAdvertising)
			{
				if(data.unitSID == sid)
				{
					return data;
				}
			}
			// An unknown sid gets a fresh object that is not added to the list, so changes made to
			// it are not kept.
			return new RewardedMaterialsDailyCount(sid);
		}
		public void ResetBuildingsRewardedMaterials()
		{
			foreach (RewardedMaterialsDailyCount data in UnitsGivingAdvertising)
			{
				data.firstAttemptTime = 0;
				data.rewardedMaterialsCounts.Clear();
			}
		}
		#endregion

		private IEnumerator StartShow(string gameId)
		{
			// Initialize is called again every half second until the SDK reports that it is both
			// initialized and ready for the default placement.
			while (!Advertisement.isInitialized || !Advertisement.IsReady())
			{
				Advertisement.Initialize(gameId, enableTestMode);
				yield return new WaitForSeconds(0.5f);
			}
		}

		public void ShowAds(string _videoType = "", CallBackMethod method = null)
        {
			// When ads are not initialized or not ready, the method returns without calling the
			// callback. An empty type is turned into null below so that the default placement is
			// shown.
			if (Advertisement.isInitialized == false || IsReady(_videoType) == false)
				return;

			callBackMethod = method;
			if(_videoType == string.Empty)
            {
				_videoType = null;
            }

			var options = new ShowOptions { resultCallback = HandleShowResult };
			Advertisement.Show(_videoType, options);

			Debug.Log(Advertisement.isSupported);
			Debug.Log(Advertisement.isShowing);
			IngameAchievementManager.SetIngameAchievementProgress("adsmanager", "played", 0, 1, true);
		}

		public bool IsReady(string _videoType = "rewardedVideo")
		{
			return string.IsNullOrEmpty(_videoType) ? Advertisement.IsReady() : Advertisement.IsReady(_videoType);
		}

		/// <summary>
		/// Freezes the game by setting timeScale to 0 and restores the saved value once isShowing
		/// turns false. The first yield delays that check by one frame.
		/// </summary>
		public IEnumerator WaitForAd()
		{
			float currentTimeScale = Time.timeScale;
			Time.timeScale = 0f;

			yield return null;

			while (Advertisement.isShowing)
				yield return null;

			Time.timeScale = currentTimeScale;
		}

		public void HandleShowResult(ShowResult result)
		{
			switch (result)
			{
				case ShowResult.Finished:
					Debug.Log("Vidosik succes");

					WatchAddCounter++;

					if (callBackMethod != null)
						callBackMethod(true);

					break;
				case ShowResult.Skipped:
					Debug.Log("Vidosik skipp");

					if (callBackMethod != null)
						callBackMethod(false);

					break;
				case ShowResult.Failed:
					Debug.Log("Vidosik failed");

					if (callBackMethod != null)
						callBackMethod(false);

					break;
			}

			// Cleared after every result so a callback cannot fire for a later ad shown without
			// one.
			callBackMethod = null;
		}

		public delegate void CallBackMethod(bool succes);

        /// <summary>
        /// Returns the list field itself, so callers see later changes to it.
        /// </summary>
        public object GetSaveData()
        {
			return UnitsGivingAdvertising;
        }
    }
}
