/*
 * Event shop types: a shop with an Id and its Items, where each item has an id, a price, a map
 * count and a sort order.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;


namespace GameDataModel
{

	[System.Serializable]
	public class EventShopData
	{
		public int Id;
		public List<EventShopDataItem> Items;
	}	

	[System.Serializable]
	public class EventShopDataItem
	{
		public int Sid;
		public int Price;
		public int CountOnMap;
		public int Order;
	}
}
