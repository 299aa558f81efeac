/*
 * Holds the single event parsed from the "gameevent" node; eventData is null when no enabled event
 * exists or the data fails the validity check.
 */
using UnityEngine;
using LitJson;


namespace GameDataModel
{
	public class EventDataModel : BaseModel {

		[SerializeField]
		public EventData eventData;

		protected override void ParseData (JsonData jsonData)
		{
			eventData = null;
			EventDataParser cdp = new EventDataParser (jsonData ["gameevent"]);
			
			eventData = cdp.GetEventData ();
		}

		[ContextMenu("Test")]
		public void TestData()
		{
			Debug.LogError("id " + eventData.Id);
		}

	}
}
