/*
 * Model for event shops parsed from "storage", with lookups that scan the array by Id.
 */
using UnityEngine;
using System.Linq;
using LitJson;


namespace GameDataModel
{
	public class EventShopDataModel : BaseModel {

		[SerializeField]
		private EventShopData[] eventShopData;

		public int GetCount()
		{
			return eventShopData.Length;
		}

		/// <summary>
		/// Scans every shop and stops at the first matching Id.
		/// </summary>
		public bool Contains(int id)
		{
			foreach (EventShopData comp in eventShopData)
			{
				if(comp.Id == id)
				{
					return true;
				}
			}
			return false;
		}
		
		public EventShopData GetEventShopData(int id)
		{
			if(eventShopData == null)
			{
				Debug.LogError("Error");
			}

			// SingleOrDefault returns null when no shop has this id and throws if more than one
			// does.
			return eventShopData.SingleOrDefault(unit => unit.Id == id);
		}
		
		protected override void ParseData (JsonData jsonData)
		{
			eventShopData = null;
			EventShopDataParser cdp = new EventShopDataParser (jsonData ["storage"]);
			
			eventShopData = cdp.GetEventShopData ();
		}

		[ContextMenu("Test")]
		public void TestData()
		{
			Debug.LogError("count " + GetCount ());
		}

	}
}
