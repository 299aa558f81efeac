/*
 * Keeps a registry of stored preference keys, each paired with the type of value it holds and
 * whether it belongs to the synced set. Each entry is a public static readonly instance. The
 * static lookups find the entries by reflection, so adding a field is enough to register a key.
 * GetPrefData and GetPrefsReturnType search a list cached on first use. GetSyncList rescans the
 * fields and returns the Type of every entry marked for sync.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SaveManagerNamespace
{
    /// <summary>
    /// Each instance is one registry entry; only instances stored in public static fields of this
    /// class are visible to the lookup methods.
    /// </summary>
    public class PrefsData
    {
        /// <summary>
        /// Read only by GetSyncList; true puts this entry's Type into the list that method returns.
        /// </summary>
        public bool NeedSync;
        /// <summary>
        /// Lookup key for GetPrefData, which returns the first registry entry whose Type matches.
        /// </summary>
        public PrefsTypes Type;
        /// <summary>
        /// Tells whether the stored value is handled as Int or String; PrefsReturnType.Null is used
        /// only by GetPrefsReturnType for keys with no entry.
        /// </summary>
        public PrefsReturnType ReturnType;

        /// <summary>
        /// A new key needs a public static PrefsData field like this one; GetAllFields casts every
        /// public static field to PrefsData, so a public static field of any other type would make
        /// that cast throw.
        /// </summary>
        public static readonly PrefsData NewMarkedQuests = new PrefsData
        {
            NeedSync = false,
            Type = PrefsTypes.NewMarkedQuests,
            ReturnType = PrefsReturnType.String
        };

        public static readonly PrefsData CurrentSceneChanges = new PrefsData
        {
            NeedSync = false,
            Type = PrefsTypes.CurrentSceneChanges,
            ReturnType = PrefsReturnType.String
        };

        public static readonly PrefsData TimeWhenBonusLevelTake = new PrefsData
        {
            NeedSync = false,
            Type = PrefsTypes.TimeWhenBonusLevelTake,
            ReturnType = PrefsReturnType.Int
        };

        /// <summary>
        /// Synced entries such as this one are returned by GetSyncList; flipping NeedSync is enough
        /// to add a key to that list or drop it.
        /// </summary>
        public static readonly PrefsData TimeCheckpoint = new PrefsData
        {
            NeedSync = true,
            Type = PrefsTypes.TimeCheckpoint,
            ReturnType = PrefsReturnType.Int
        };

        /// <summary>
        /// The field name and the enum member differ in spelling (Checkpoint versus CheckPoint), so
        /// lookups must use PrefsTypes.AdsTimeCheckPoint.
        /// </summary>
        public static readonly PrefsData AdsTimeCheckpoint = new PrefsData
        {
            NeedSync = true,
            Type = PrefsTypes.AdsTimeCheckPoint,
            ReturnType = PrefsReturnType.Int
        };

        public static readonly PrefsData DayNumber = new PrefsData
        {
            NeedSync = true,
            Type = PrefsTypes.DayNumber,
            ReturnType = PrefsReturnType.Int
        };

        public static readonly PrefsData LastSave = new PrefsData
        {
            NeedSync = true,
            Type = PrefsTypes.LastSave,
            ReturnType = PrefsReturnType.Int
        };

        public static readonly PrefsData Prestige = new PrefsData
        {
            NeedSync = true,
            Type = PrefsTypes.Prestige,
            ReturnType = PrefsReturnType.Int
        };

        public static readonly PrefsData WatchAddCounter = new PrefsData
        {
            NeedSync = true,
            Type = PrefsTypes.WatchAddCounter,
            ReturnType = PrefsReturnType.Int
        };

        public static readonly PrefsData NeedShineCount = new PrefsData
        {
            NeedSync = false,
            Type = PrefsTypes.NeedShineCount,
            ReturnType = PrefsReturnType.Int
        };

        /// <summary>
        /// A synced String key; most synced entries in this registry are Int.
        /// </summary>
        public static readonly PrefsData CurrentLanguage = new PrefsData
        {
            NeedSync = true,
            Type = PrefsTypes.CurrentLanguage,
            ReturnType = PrefsReturnType.String
        };

        public static readonly PrefsData DailyQuestStage = new PrefsData
        {
            NeedSync = true,
            Type = PrefsTypes.DailyQuestStage,
            ReturnType = PrefsReturnType.Int
        };

        public static readonly PrefsData DailyQuests = new PrefsData
        {
            NeedSync = false,
            Type = PrefsTypes.DailyQuests,
            ReturnType = PrefsReturnType.String
        };

        public static readonly PrefsData MadeGuestActions = new PrefsData
        {
            NeedSync = true,
            Type = PrefsTypes.MadeGuestActions,
            ReturnType = PrefsReturnType.Int
        };

        public static readonly PrefsData GuestTimeCheckpoint = new PrefsData
        {
            NeedSync = true,
            Type = PrefsTypes.GuestTimeCheckpoint,
            ReturnType = PrefsReturnType.Int
        };

        public static readonly PrefsData BigSaleRubbyStarted = new PrefsData
        {
            NeedSync = false,
            Type = PrefsTypes.BigSaleRubbyStarted,
            ReturnType = PrefsReturnType.Int
        };

        public static readonly PrefsData WorkersHireData = new PrefsData
        {
            NeedSync = true,
            Type = PrefsTypes.WorkersHireData,
            ReturnType = PrefsReturnType.String
        };

        public static readonly PrefsData TimeForCalendarShine = new PrefsData
        {
            NeedSync = true,
            Type = PrefsTypes.TimeForCalendarShine,
            ReturnType = PrefsReturnType.Int
        };

        public static readonly PrefsData OpenCount = new PrefsData
        {
            NeedSync = false,
            Type = PrefsTypes.OpenCount,
            ReturnType = PrefsReturnType.Int
        };

        public static readonly PrefsData OnceAtDay = new PrefsData
        {
            NeedSync = false,
            Type = PrefsTypes.OnceAtDay,
            ReturnType = PrefsReturnType.Int
        };

        public static readonly PrefsData LastUpdateTime = new PrefsData
        {
            NeedSync = false,
            Type = PrefsTypes.LastUpdateTime,
            ReturnType = PrefsReturnType.Int
        };

        public static readonly PrefsData NewUpdateQ = new PrefsData
        {
            NeedSync = true,
            Type = PrefsTypes.NewUpdateQ,
            ReturnType = PrefsReturnType.String
        };

        public static readonly PrefsData NeedConnectGameServices = new PrefsData
        {
            NeedSync = false,
            Type = PrefsTypes.NeedConnectGameServices,
            ReturnType = PrefsReturnType.Int
        };

        public static readonly PrefsData LastSceneName = new PrefsData
        {
            NeedSync = false,
            Type = PrefsTypes.LastSceneName,
            ReturnType = PrefsReturnType.String
        };

        public static readonly PrefsData NeedConnectFb = new PrefsData
        {
            NeedSync = false,
            Type = PrefsTypes.NeedConnectFb,
            ReturnType = PrefsReturnType.Int
        };

        public static readonly PrefsData TreasureFirstTime = new PrefsData
        {
            NeedSync = false,
            Type = PrefsTypes.TreasureFirstTime,
            ReturnType = PrefsReturnType.Int
        };

        /// <summary>
        /// The enum member is the lower-case vip, so GetPrefData must be called with PrefsTypes.vip
        /// to reach this entry.
        /// </summary>
        public static readonly PrefsData Vip = new PrefsData
        {
            NeedSync = true,
            Type = PrefsTypes.vip,
            ReturnType = PrefsReturnType.Int
        };

        public static readonly PrefsData ClickRateButton = new PrefsData
        {
            NeedSync = true,
            Type = PrefsTypes.ClickRateButton,
            ReturnType = PrefsReturnType.Int
        };

        /// <summary>
        /// This entry is not itself in the synced set, so it never appears in GetSyncList.
        /// </summary>
        public static readonly PrefsData NeedSyncSave = new PrefsData
        {
            NeedSync = false,
            Type = PrefsTypes.NeedSyncSave,
            ReturnType = PrefsReturnType.Int
        };

        public static readonly PrefsData Port = new PrefsData
        {
            NeedSync = true,
            Type = PrefsTypes.Port,
            ReturnType = PrefsReturnType.Int
        };

        /// <summary>
        /// Like Vip, the enum member is lower-case (PrefsTypes.friends), unlike the field name.
        /// </summary>
        public static readonly PrefsData Friends = new PrefsData
        {
            NeedSync = true,
            Type = PrefsTypes.friends,
            ReturnType = PrefsReturnType.String
        };

        public static readonly PrefsData OpenNumber = new PrefsData
        {
            NeedSync = false,
            Type = PrefsTypes.OpenNumber,
            ReturnType = PrefsReturnType.Int
        };

        public static readonly PrefsData ViralGiftMidnight = new PrefsData
        {
            NeedSync = false,
            Type = PrefsTypes.ViralGiftMidnight,
            ReturnType = PrefsReturnType.Int
        };

        /// <summary>
        /// The enum member is PrefsTypes.createtime, all lower-case, unlike the field name.
        /// </summary>
        public static readonly PrefsData Createtime = new PrefsData
        {
            NeedSync = false,
            Type = PrefsTypes.createtime,
            ReturnType = PrefsReturnType.Int
        };

        public static readonly PrefsData PlaySoundEfx = new PrefsData
        {
            NeedSync = true,
            Type = PrefsTypes.PlaySoundEfx,
            ReturnType = PrefsReturnType.Int
        };

        public static readonly PrefsData PlaySoundMusic = new PrefsData
        {
            NeedSync = true,
            Type = PrefsTypes.PlaySoundMusic,
            ReturnType = PrefsReturnType.Int
        };

        public static readonly PrefsData BundleVersionData = new PrefsData
        {
            NeedSync = false,
            Type = PrefsTypes.BundleVersionData,
            ReturnType = PrefsReturnType.String
        };

        public static readonly PrefsData SidToBundleNameDependency = new PrefsData
        {
            NeedSync = false,
            Type = PrefsTypes.SidToBundleNameDependency,
            ReturnType = PrefsReturnType.String
        };

        public static readonly PrefsData StatisticsLog = new PrefsData
        {
            NeedSync = false,
            Type = PrefsTypes.StatisticsLog,
            ReturnType = PrefsReturnType.String
        };

        public static readonly PrefsData CurStatLog = new PrefsData
        {
            NeedSync = false,
            Type = PrefsTypes.CurStatLog,
            ReturnType = PrefsReturnType.String
        };

        public static readonly PrefsData TimeTraveler = new PrefsData
        {
            NeedSync = false,
            Type = PrefsTypes.TimeTraveler,
            ReturnType = PrefsReturnType.String
        };

        public static readonly PrefsData ServerTimeDifference = new PrefsData
        {
            NeedSync = false,
            Type = PrefsTypes.ServerTimeDifference,
            ReturnType = PrefsReturnType.Int
        };

        public static readonly PrefsData User = new PrefsData
        {
            NeedSync = false,
            Type = PrefsTypes.User,
            ReturnType = PrefsReturnType.String
        };

        public static readonly PrefsData SceneName = new PrefsData
        {
            NeedSync = false,
            Type = PrefsTypes.SceneName,
            ReturnType = PrefsReturnType.String
        };

        public static readonly PrefsData PushData = new PrefsData
        {
            NeedSync = false,
            Type = PrefsTypes.PushData,
            ReturnType = PrefsReturnType.String
        };

        public static readonly PrefsData CameraPosition = new PrefsData
        {
            NeedSync = false,
            Type = PrefsTypes.CameraPosition,
            ReturnType = PrefsReturnType.Int
        };

        public static readonly PrefsData PushIDS = new PrefsData
        {
            NeedSync = false,
            Type = PrefsTypes.PushIDS,
            ReturnType = PrefsReturnType.Int
        };

        public static readonly PrefsData SessionStart = new PrefsData
        {
            NeedSync = false,
            Type = PrefsTypes.SessionStart,
            ReturnType = PrefsReturnType.Int
        };

        public static readonly PrefsData SessionEnd = new PrefsData
        {
            NeedSync = false,
            Type = PrefsTypes.SessionEnd,
            ReturnType = PrefsReturnType.Int
        };

        public static readonly PrefsData RetentionTime = new PrefsData
        {
            NeedSync = false,
            Type = PrefsTypes.RetentionTime,
            ReturnType = PrefsReturnType.Int
        };

        public static readonly PrefsData LastTimeVisitGameForAchievement = new PrefsData
        {
            NeedSync = false,
            Type = PrefsTypes.LastTimeVisitGameForAchievement,
            ReturnType = PrefsReturnType.Int
        };

        public static readonly PrefsData TimeWhenRateWindowWasShowed = new PrefsData
        {
            NeedSync = false,
            Type = PrefsTypes.TimeWhenRateWindowWasShowed,
            ReturnType = PrefsReturnType.Int
        };

        public static readonly PrefsData CountOfRateWindowWasShowed = new PrefsData
        {
            NeedSync = false,
            Type = PrefsTypes.CountOfRateWindowWasShowed,
            ReturnType = PrefsReturnType.Int
        };

        /// <summary>
        /// The field name and its Type differ; GetPrefData(PrefsTypes.TomorrowSpeedUpToEnergy) is
        /// what returns this entry.
        /// </summary>
        public static readonly PrefsData TimeForNextGetEnergyBySpeedUp = new PrefsData
        {
            NeedSync = false,
            Type = PrefsTypes.TomorrowSpeedUpToEnergy,
            ReturnType = PrefsReturnType.Int
        };

        public static readonly PrefsData DuckShooterNextFreeLifeTimer = new PrefsData
        {
            NeedSync = false,
            Type = PrefsTypes.DuckShooterNextFreeLifeTimer,
            ReturnType = PrefsReturnType.Int
        };

        public static readonly PrefsData LastVisitGame = new PrefsData
        {
            NeedSync = false,
            Type = PrefsTypes.LastVisitGame,
            ReturnType = PrefsReturnType.Int
        };

        /// <summary>
        /// A cache filled by the first GetPrefData call. Its backing field is private, so the
        /// public static field scan never picks it up.
        /// </summary>
        public static List<PrefsData> PrefsList { get; private set; }

        /// <summary>
        /// An instance created here but not stored in a public static field stays outside the
        /// registry.
        /// </summary>
        public PrefsData()
        {
        }

        /// <summary>
        /// Produces three newline-terminated lines; for Vip this gives NeedSync:True, Type:vip and
        /// ReturnType:Int.
        /// </summary>
        public override string ToString()
        {
            string result = "NeedSync:" + NeedSync + "\n";
            result += "Type:" + Type + "\n";
            result += "ReturnType:" + ReturnType + "\n";

            return result;
        }

        /// <summary>
        /// Reflects over public static fields only, so the private backing field of PrefsList and
        /// any instance fields are skipped. GetValue(null) reads a static field. The list holds the
        /// shared instances themselves, so changing an element's fields changes that registry entry
        /// for every caller.
        /// </summary>
        public static List<PrefsData> GetAllFields()
        {
            var properties = typeof(PrefsData);
            var allfields = properties.GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);
            // Reflection gives no guaranteed field order, so callers should not depend on an
            // entry's position in the list.
            return allfields.Select(field => (PrefsData)field.GetValue(null)).ToList();
        }

        /// <summary>
        /// Builds the cache on the first call only and then searches it linearly; returns null when
        /// no entry has the given Type.
        /// </summary>
        public static PrefsData GetPrefData(PrefsTypes type)
        {
            if (PrefsList == null)
            {
                PrefsList = GetAllFields();
            }

            return PrefsList.FirstOrDefault(prefs => prefs.Type == type);
        }

        /// <summary>
        /// Wraps GetPrefData so that callers get PrefsReturnType.Null, not a null entry, for keys
        /// that are not registered.
        /// </summary>
        public static PrefsReturnType GetPrefsReturnType(PrefsTypes type)
        {
            var pref = GetPrefData(type);

            if (pref == null)
            {
                return PrefsReturnType.Null;
            }

            return pref.ReturnType;
        }

        /// <summary>
        /// Scans the fields again on every call instead of reading PrefsList, and does not fill
        /// that cache. For example, the result includes TimeCheckpoint and vip but not OpenCount.
        /// </summary>
        public static List<PrefsTypes> GetSyncList()
        {
            List<PrefsData> allfields = PrefsData.GetAllFields();
            return allfields.Where(pref => pref.NeedSync).Select(pref => pref.Type).ToList();
        }
    }
}
