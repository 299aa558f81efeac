/*
 * Defines "Techno" storage items and a model that keeps them in an ID-keyed collection, filled by
 * TechnoDataParser from the "storage" JSON section. GetTechno routes each lookup through
 * HaveErrors, so a missing collection or an unknown ID yields null, and the missing collection is
 * also logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CustomLogger;
using LitJson;
using UnityEngine;

namespace GameDataModel
{
	[Serializable]
	public class TechnoData : UnitDataObj
	{
		public DictInt_Int Foods;
		public string Preview;
		public string View;
		public int Visible;

		public int Base;
		public int Time;
		public int Capacity;
		public bool IsPremium;

		/// <summary>
		/// Gets the foods dictionary.
		/// </summary>
		/// <returns>The foods dictionary.</returns>
		public Dictionary<int, int> GetFoodsDictionary()
		{
			// Builds a new Dictionary from the Foods keys, so callers can change the result
			// without touching Foods.
			return Foods.Keys.ToDictionary(key => key, key => Foods[key]);
		}
	}

	[Serializable]
	public class TechnoDataCollection : SerializableDictionary<int, TechnoData>
	{
	}

	public class TechnoDataModels : BaseModel
	{
		public TechnoDataCollection _TechnoData;

		/// <returns>The count.</returns>
		public int GetCount ()
		{
			return _TechnoData.Count;
		}

		/// <summary>
		/// Gets the techno.
		/// </summary>
		/// <returns>The techno.</returns>
		/// <param name="ID">I.</param>
		public TechnoData GetTechno (int ID)
		{
			return HaveErrors (ID) ? null : _TechnoData [ID];
		}

		/// <summary>
		/// Returns true when the lookup must not index: either the collection is null, which is
		/// logged as an error, or it lacks SID.
		/// </summary>
		private bool HaveErrors (int SID)
		{
			if (_TechnoData != null)
				return !_TechnoData.Keys.Contains (SID);
			DebugLogger.Error (this, "Scriptable Object is null! " + SID);
			return true;
		}

		protected override void ParseData (JsonData jsonData)
		{ 
			_TechnoData = null;
			TechnoDataParser technoParser = new TechnoDataParser (jsonData ["storage"]);
			_TechnoData = technoParser.GetTechnoData ();
		}

		[ContextMenu ("Test")]
		public void TestQuesData ()
		{
			TechnoData byID = _TechnoData [177];
			Debug.LogError (byID.Preview);
			Debug.LogError ("count " + GetCount ());
		}

	}
}
