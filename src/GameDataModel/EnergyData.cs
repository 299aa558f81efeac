/*
 * Serializable holders for energy items: EnergyData carries one entry's fields, and
 * EnergyDataCollection maps id to it.
 */
using UnityEngine;
using LitJson;


namespace GameDataModel 
{
	[System.Serializable]
	public class EnergyData
	{
		public int ID;
		public int Market;
		public int Enabled;
		public int New;
		public bool Visible;
		public int Order;
		public string View;
		public string Preview;
		public string Backview;
		public string Title;
		public string Description;
		public DictInt_Int Price;
		public int Count;
		public int OutSid;
		public string Type;
		/// <summary>
		/// EnergyDataParser does not set Level, so items from that path keep 0.
		/// </summary>
		public int Level;
	}

	[System.Serializable]
	public class EnergyDataCollection : SerializableDictionary<int, EnergyData>
	{
		
	}

}
