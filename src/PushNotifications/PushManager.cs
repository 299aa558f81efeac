using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using SaveManagerNamespace;
using UnityEngine;

namespace PushNotifications
{
	/// <summary>
	/// Keeps, per own world, the time at which each unit based reminder is due, so reminders can
	/// cover the worlds that are not loaded. Stored as JSON under the PushData pref.
	/// </summary>
	public static class PushManager
	{
		/// <summary>
		/// Records the current world's due times; called while leaving it, when its units still
		/// exist. A friend's world is not recorded.
		/// </summary>
		public static void SaveDataFromPrefs()
		{
			if (WorldManager.instance == null || WorldManager.instance.IsFriendWorld)
			{
				return;
			}

			Dictionary<string, Dictionary<string, int>> times = LoadTimes();
			var worldTimes = new Dictionary<string, int>();
			AddBestTime<FieldTile>(worldTimes);
			AddBestTime<Animal>(worldTimes);
			AddBestTime<Building>(worldTimes);
			AddBestTime<Golden>(worldTimes);
			times[WorldManager.instance.currentWorldName] = worldTimes;

			PrefsManager.SetObj(PrefsTypes.PushData, JsonConvert.SerializeObject(times));
		}

		/// <summary>
		/// The units that pass the type's filter are ordered by its rule, and the first one's end
		/// time is kept.
		/// </summary>
		private static void AddBestTime<T>(Dictionary<string, int> worldTimes) where T : Unit
		{
			NotificationType type = NotificationTypeExtension.GetNotType<T>();
			IPushConditional conditional = NotificationTypeExtension.GetPushConditional<T>();
			if (type == NotificationType.Null || conditional == null)
			{
				return;
			}

			List<Unit> units = conditional.UpdateListWithConditions(Object.FindObjectsOfType<T>().Cast<Unit>().ToList());
			if (units.Count == 0)
			{
				return;
			}

			units.Sort(type.GetComparer());
			worldTimes[type.ToString()] = UnixTime.instance.GetNowTime() + units[0].GetLeftTimeForCurrentRecipe();
		}

		private static Dictionary<string, Dictionary<string, int>> LoadTimes()
		{
			string saved = PrefsManager.GetObj(PrefsTypes.PushData) as string;
			if (!string.IsNullOrEmpty(saved))
			{
				try
				{
					return JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, int>>>(saved);
				}
				catch (JsonException e)
				{
					Debug.LogWarning("PushData is broken and is written anew. " + e.Message);
				}
			}
			return new Dictionary<string, Dictionary<string, int>>();
		}
	}
}
