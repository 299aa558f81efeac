/*
 * Defines the shape of a "Resource" storage item and a model that keeps those items in an ID-keyed
 * collection. ParseData hands the "storage" JSON section to ResourcesDataParser, which keeps only
 * enabled entries of type "Resource". GetResource and GetCount read that collection afterwards.
 */
using LitJson;
using System;
using System.Linq;
using UnityEngine;

namespace GameDataModel
{
	[System.Serializable]
	public class ResourceData : UnitDataObj
	{
		public int Base;
		public int Capacity;
		public string FTreasure;
		public int JobTime;
		public DictInt_Int Kicks;
		public DictInt_Int Require;
		public int Level;
		public DictInt_Int Outs;
		public string Preview;
		public DictInt_Int Price;
		public string Treasure;
		public string View;
		public int Visible;
		public int InfiniteCapacity;
	}

	[Serializable]
	public class ResourceDataCollection : SerializableDictionary<int, ResourceData>
	{
	}

	public class ResourceDataModels : BaseModel
	{
		public ResourceDataCollection _ResourcesData;

		public ResourceDataModels ()
		{
		}

		/// <returns>The count.</returns>
		public int GetCount ()
		{
			return _ResourcesData.Count;
		}

		/// <summary>
		/// Gets the resource.
		/// </summary>
		/// <returns>The resource.</returns>
		/// <param name="ID">I.</param>
		public ResourceData GetResource (int ID)
		{
			if (_ResourcesData == null)
				Debug.LogError ("Error");
			// An absent ID returns null instead of reaching the indexer.
			if (!_ResourcesData.Keys.Contains (ID))
				return null;
			return _ResourcesData [ID];
		}


		// Parse quest json form file
		#region Parse from json
		protected override void ParseData (LitJson.JsonData jsonData)
		{ 
			// The field is cleared first, so if parsing throws the model holds null rather than
			// the previous data. It also ends up null when the parser rejects the section and
			// returns null.
			_ResourcesData = null;
			ResourcesDataParser resourcesParser = new ResourcesDataParser (jsonData ["storage"]);
			_ResourcesData = resourcesParser.GetResourcesData ();
		}
		#endregion

		// Context menu
		[ContextMenu ("Test")]
		public void TestQuesData ()
		{
			ResourceData byID = this._ResourcesData [34];
			Debug.LogError (byID.View);
			Debug.LogError (byID.Treasure);
			Debug.LogError (byID.Require [4]);
			Debug.LogError ("count " + GetCount ());
		}
	}
}
