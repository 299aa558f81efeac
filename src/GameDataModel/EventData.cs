/*
 * Nested types for an event. Each route (MapOfTreasures) has chests, each chest lists NeedMaterial
 * groups, and each group lists RandomMaterial options holding Material, From and To values.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;


namespace GameDataModel
{

	[System.Serializable]
	public class EventData
	{
		public int Id;
		/// <summary>
		/// EventDataParser never sets Enabled; it skips disabled entries instead.
		/// </summary>
		public bool Enabled;
		public string Title;
		public string Description;
		public int Level;
		public string Type;
		public string Icon;
		/// <summary>
		/// Keys are positions in the source "worlds" array.
		/// </summary>
		public DictInt_Int Worlds;
		public List<MapOfTreasures> Routes;
	}



	[System.Serializable]
	public class MapOfTreasures
	{
		public int Id;
		public List<Chest> Chest;
	}

	[System.Serializable]
	public class Chest
	{
		public int Time;
		public string Treasures;
		public string IconClose;
		public string IconOpen;
		public List <NeedMaterial> NeedMaterial; 
	}

	[System.Serializable]
	public class NeedMaterial
	{
		public int Id;
		public List<RandomMaterial> RandomMaterial;
	}

	[System.Serializable]
	public class RandomMaterial
	{
		public int Material;
		public int From;
		public int To;
	}


}
