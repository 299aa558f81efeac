/*
 * Keeps retention bonus records keyed by integer ID. RetentionDataParser builds them from the
 * "bonus" JSON section, keeping only "MBox" entries, and each record pairs a devel block with a
 * time and the sid of its main reward.
 */
using System;
using System.Linq;
using UnityEngine;

namespace GameDataModel
{
	[Serializable]
	public class RetentionData
	{
		public RetentionDevelData devel;
		public int time;
		public int mainRewardSid;
	}

	[Serializable]
	public class RetentionDataCollection : SerializableDictionary<int, RetentionData> 
	{
	}

	public class RetentionDataModel : BaseModel
	{
		[SerializeField]
		private RetentionDataCollection retentionData;

		public RetentionDataModel ()
		{
		}

		/// <returns>The count.</returns>
		public int GetCount ()
		{
			return this.retentionData.Count;
		}

		/// <summary>
		/// Indexes directly with no presence check, unlike GetResource or GetTechno, which return
		/// null for unknown IDs.
		/// </summary>
		public RetentionData GetData(int ID)
		{
			if (this.retentionData == null)
				Debug.LogError ("Error");
			return retentionData[ID];
		}

		// Parse quest json form file
		#region Parse from json
		protected override void ParseData (LitJson.JsonData jsonData)
		{ 
			this.retentionData = null;
			var retentionParser = new RetentionDataParser (jsonData ["bonus"]);
			this.retentionData = retentionParser.GetRetentionData ();
		}
		#endregion

		// Context menu
		[ContextMenu ("Test")]
		public void TestQuesData ()
		{
			foreach(var key in this.retentionData)
			{
				Debug.LogWarning (key.Key);
			}

		}
	}

}
