using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace GameDataModel
{
	[Serializable]
	public class StorageData
	{
		public int sID;
		public bool Visible;
		public int Order;
		public string Title;
		public string Description;
		public string Type;
		public string Preview;
		public int Level;
		public int SpeedUp;
		public List<SearchParameter> SearchParameters;
	}

	public class StorageDataModel : BaseModel
	{
		[SerializeField]
		public StorageData[] _storageCommonData;

		public StorageDataModel ()
		{
		}

		/// <returns>The count.</returns>
		public int GetCount ()
		{
			return _storageCommonData.Length;
		}

		/// <summary>
		/// Contains the specified SID.
		/// </summary>
		/// <param name="SID">S I.</param>
		public bool Contains (int sID)
		{
			// A linear scan over the sorted array.
			for (int i = 0; i < _storageCommonData.Length; i++) {
				if (sID == _storageCommonData [i].sID)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Gets the data.
		/// </summary>
		/// <returns>The data.</returns>
		/// <param name="sid">Sid.</param>
		public StorageData GetData (int sid)
		{
			for (int i = 0; i < _storageCommonData.Length; i++) {
				if (sid == _storageCommonData [i].sID)
					return _storageCommonData [i];
			}
			Debug.LogWarning ("Empty storage data with " + sid);
			return new StorageData ();
		}

		/// <summary>
		/// Determines whether this instance is visible the specified sid.
		/// </summary>
		/// <returns><c>true</c> if this instance is visible the specified sid; otherwise, <c>false</c>.</returns>
		/// <param name="sid">Sid.</param>
		public bool IsVisible (int sid)
		{
			// Because of the GetData fallback, an unknown sid gives false here, and null or 0 from
			// the getters below.
			return GetData (sid).Visible;
		}

		/// <summary>
		/// Gets the title.
		/// </summary>
		/// <returns>The title.</returns>
		/// <param name="sid">Sid.</param>
		public string GetTitle (int sid)
		{
			return GetData (sid).Title;
		}

		/// <summary>
		/// Gets the description.
		/// </summary>
		/// <returns>The description.</returns>
		/// <param name="sid">Sid.</param>
		public string GetDescription (int sid)
		{
			return GetData (sid).Description;
		}

		/// <summary>
		/// Gets the preview.
		/// </summary>
		/// <returns>The preview.</returns>
		/// <param name="sid">Sid.</param>
		public string GetPreview (int sid)
		{
			return GetData (sid).Preview;
		}

		/// <summary>
		/// Gets the type of the storage.
		/// </summary>
		/// <returns>The storage type.</returns>
		/// <param name="sid">Sid.</param>
		public string GetStorageType (int sid)
		{
			return GetData (sid).Type;
		}

		/// <summary>
		/// Gets the order.
		/// </summary>
		/// <returns>The order.</returns>
		/// <param name="sid">Sid.</param>
		public int GetOrder (int sid)
		{
			return GetData (sid).Order;
		}

		// Parse storage data from json
		#region Parse from json
		protected override void ParseData (LitJson.JsonData jsonData)
		{ 
			_storageCommonData = null;
			StorageDataParser storageParser = new StorageDataParser (jsonData ["storage"]);
			// The parser has no null path, but it throws if "storage" lacks an entry's "enabled"
			// key.
			_storageCommonData = storageParser.GetCommonStorageData ();
		}
		#endregion

		// Context menu
		[ContextMenu ("Test")]
		public void TestQuesData ()
		{
			foreach (StorageData curr in _storageCommonData) {
				Debug.LogWarning (curr.sID + " " + curr.Type);
			}
		}
	}
}
