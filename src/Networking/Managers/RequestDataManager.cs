/*
 * Supplies the values that requests send: the user id, a world id taken from the active scene's
 * name, and the unit's sid, the replace id and the item MId as strings. Where the source is
 * missing, it returns an empty string and logs a warning. It is an eagerly created singleton.
 */
namespace Networking.Managers
{
	public class RequestDataManager
	{
		public string UserId
		{
			get { return User.instance.userID; }
		}

		public string WorldId
		{
			// Changes whenever a different scene becomes active.
			get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; }
		}

		/// <summary>
		/// sID
		/// </summary>
		/// <param name="unit"></param>
		/// <returns></returns>
		public string GetSidId(Unit unit)
		{
			return unit.sid.ToString();
		}
		
		/// <summary>
		/// id
		/// </summary>
		/// <param name="unit"></param>
		/// <returns></returns>
		public string GetReplaceId(Unit unit)
		{
			var replace = unit.replace;
			if(replace != null)
			{
				return replace.id.ToString();
			}
			else
			{
				UnityEngine.Debug.LogWarning($"Missing Replace Component in unit:{unit.name}");
				return string.Empty;
			}
		}
		
		/// <summary>
		/// mID
		/// </summary>
		/// <param name="itemData"></param>
		/// <returns></returns>
		public string GetMid(Data.IItemRequestData itemData)
		{
			// A null itemData, or any other IItemRequestData type, fails the cast and takes the
			// warning branch.
			var item = itemData as DefaultItemRequestData;
			
			if(item is not null)
			{
				var defaultUnitData = item;
				return defaultUnitData.MId;
			}
			else
			{
				UnityEngine.Debug.LogWarning($"itemData is not DefaultItemRequestData");
				return string.Empty;
			}
		}
		#region Singleton

		private static readonly RequestDataManager instance = new RequestDataManager();

		private RequestDataManager() { }

		public static RequestDataManager Instance
		{
			get
			{
				return instance;
			}
		}

		#endregion
	}
}
