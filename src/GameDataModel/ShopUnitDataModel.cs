/*
 * Holds shop unit records parsed from the "storage" JSON section by ShopUnitDataParser. Each
 * record has per-level instance data (a cost list and level and p maps), a count on the map and a
 * market ID. Lookups scan the array, so ParseData must have set it first.
 */
using GameDataModel;
using LitJson;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GameDataModel
{
	[Serializable]
	public class ShopUnitData
	{
		public int ID;
		public UnitInstance UnitInstance;
		public int CountOnMap;
		public int marketId;
	}

	[System.Serializable]
	public class UnitInstance
	{
		/// <summary>
		/// Holds one cost map per level; in the numbered instance layout, entry 0 belongs to level
		/// 1.
		/// </summary>
		public List<DictInt_Int> Cost;
		public DictInt_Int Level;
		public DictInt_Int P;

		public UnitInstance ()
		{
			Cost = new List<DictInt_Int> ();
			Level = new DictInt_Int ();
			P = new DictInt_Int ();
		}
	}

	public class ShopUnitDataModel : BaseModel
	{
		[SerializeField]
		private ShopUnitData[] _shopUnitData;

		public ShopUnitDataModel ()
		{
		}
			
		/// <returns>The count.</returns>
		public int GetCount ()
		{
			return _shopUnitData.Length;
		}

		/// <summary>
		/// Contains the specified ID.
		/// </summary>
		/// <param name="ID">I.</param>
		public bool Contains (int ID)
		{
			// Returns on the first match, so an ID that appears more than once still gives true.
			foreach (ShopUnitData curr in _shopUnitData) {
				if (curr.ID == ID)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Gets the shop unit.
		/// </summary>
		/// <returns>The shop unit.</returns>
		/// <param name="ID">I.</param>
		public ShopUnitData GetShopUnit (int ID)
		{
			if (_shopUnitData == null)
				Debug.LogError ("Error");
			// SingleOrDefault gives null for an unknown ID and throws if two units share it,
			// whereas Contains simply stops at the first match.
			return _shopUnitData.SingleOrDefault (unit => unit.ID == ID);
		}
		// Parse from json
		#region Parse from json
		protected override void ParseData (LitJson.JsonData jsonData)
		{ 
			_shopUnitData = null;
			ShopUnitDataParser shopUnitParser = new ShopUnitDataParser (jsonData ["storage"]);
			_shopUnitData = shopUnitParser.GetShopUnitData ();
		}
		#endregion

		// Context menu
		[ContextMenu ("Test")]
		public void TestData ()
		{
			ShopUnitData ShopUnit = this.GetShopUnit (9);
			Debug.LogError (ShopUnit.ID);
			Debug.LogError (ShopUnit.CountOnMap);
			Debug.LogError ("count " + GetCount ());
		}
	}
}
