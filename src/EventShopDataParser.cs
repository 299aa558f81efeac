/*
 * Builds the event shop list: an array holding one EventShopData with Id 828. Its Items come from
 * every entry that has a price object containing the key "828". Each item takes its Sid from the
 * entry key, its Price from that price entry, and gcount and order through a per-entry helper. The
 * items are then sorted by Order. Null is returned only when the validity check fails.
 */
using UnityEngine;
using System.Linq;
using GameDataModel;
using LitJson;

public class EventShopDataParser 
{
	private JsonData eventShopJsonData;

	public EventShopDataParser(JsonData jsonData)
	{
		eventShopJsonData = jsonData;
	}
	
	public EventShopData[] GetEventShopData()
	{	
				
		EventShopDataParserHelper parseHelper = new EventShopDataParserHelper(eventShopJsonData);
		if (!parseHelper.isDataValid (eventShopJsonData))
		{
			return null;
		}



		// The array is grown from zero to one slot to hold the single shop object. The object goes
		// in before its Items are filled, and the later additions still show through the array
		// because it holds a reference.
		EventShopData [] dataOut = new EventShopData[0];
		EventShopData _dataObjAll = new EventShopData ();
		_dataObjAll.Id = 828;
		_dataObjAll.Items = new System.Collections.Generic.List<EventShopDataItem>();
		System.Array.Resize(ref dataOut, dataOut.Length +1);
		dataOut [(dataOut.Length)-1] = _dataObjAll;
		foreach (string keyMat in eventShopJsonData.Keys)
		{
			JsonData data = eventShopJsonData[keyMat];
			parseHelper = new EventShopDataParserHelper(data);
			
			// Entries with no "price" key, or with a price object lacking "828", are left out of
			// the shop.
			if(!data.Keys.Contains("price"))
			{
				continue;
			}

			if(data["price"].ToString() == null)
			{
				continue;
			}
			if(!data["price"].Keys.Contains((828).ToString()))
			{
				continue;
			}
			EventShopDataItem _itemAll = new EventShopDataItem ();
			_itemAll.Sid = int.Parse(keyMat);
			// Reads the price value stored under the 828 key of the price object.
			_itemAll.Price = int.Parse(data["price"][Stock.WINTER_SPIRIT.ToString()].ToString());
			_itemAll.CountOnMap = parseHelper.GetIntFromJson("gcount");
			_itemAll.Order = parseHelper.GetIntFromJson("order");
			_dataObjAll.Items.Add(_itemAll);		
		}
		// OrderBy is stable, so items with equal Order keep the order they were read in; the new
		// list replaces Items on the object the array already references.
		_dataObjAll.Items = _dataObjAll.Items.OrderBy(x => x.Order).ToList();
		return dataOut;
	}
}

/** Helper for event shop parsing
 */
public class EventShopDataParserHelper : JsonParserHelper
{
	public EventShopDataParserHelper(JsonData dataToSearch)
	{
		this.dataToSearch = dataToSearch;
	}
}
