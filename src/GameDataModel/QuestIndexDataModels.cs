/*
 * Keeps per-controller quest index records parsed from the "questsIndex" JSON section by
 * QuestIndexDataParser and answers lookups by controller ID. GetControllerData and GetEventQuests
 * search the array, so ParseData must have filled it first.
 */
using LitJson;
using System.Linq;
using UnityEngine;

namespace GameDataModel
{
	public class QuestIndexDataModels : BaseModel
	{
		[SerializeField]
		private QuestIndexData[] _questIndexData;
		public QuestIndexDataModels ()
		{
		}
			
		/// <returns>The count.</returns>
		public int GetCount ()
		{
			return _questIndexData.Length;
		}

		/// <summary>
		/// A linear SingleOrDefault search returns null when no record matches and throws if two
		/// records share the controllerID.
		/// </summary>
		public QuestIndexData GetControllerData (string controllerID)
		{
			return _questIndexData.SingleOrDefault (index => index.controllerID == controllerID);
		}

		/// <summary>
		/// Returns null only for an unknown controllerID; otherwise it passes on the record's own
		/// answer for the event name.
		/// </summary>
		public int[] GetEventQuests (string controllerID, string _event)
		{
			QuestIndexData questIndex = GetControllerData (controllerID);
			if (questIndex != null)
				return questIndex.GetEventQuests (_event);
			return null;
		}

		// Parse quest json form file
		#region Parse from target-json
		protected override void ParseData (LitJson.JsonData jsonData)
		{ 
			_questIndexData = null;
			QuestIndexDataParser questIndexParser = new QuestIndexDataParser (jsonData ["questsIndex"]);
			_questIndexData = questIndexParser.GetQuestIndexData ();
		}
		#endregion

		// Context menu
		[ContextMenu ("Test")]
		public void TestQuesData ()
		{
			QuestIndexData byID = this.GetControllerData ("animal");
			Debug.LogError (byID.GetEventQuests ("feed"));
			Debug.LogError (byID.GetEventQuests ("feed") [0]);
		}
	}
}
