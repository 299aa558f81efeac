/*
 * Reads the event section and returns the first enabled event as one EventData. It returns null
 * when the validity check fails or no entry is enabled. For that event it copies the plain fields
 * and turns the "worlds" array into a dictionary keyed by array index. When a "route" object
 * exists, it walks route, chest, openCond.resources and the material arrays to build nested
 * MapOfTreasures, Chest, NeedMaterial and RandomMaterial lists. The helper is rebuilt at each
 * level so its lookups read the current node.
 */
using UnityEngine;
using GameDataModel;
using LitJson;

public class EventDataParser 
{

	private JsonData eventJsonData;

	public EventDataParser(JsonData jsonData)
	{
		eventJsonData = jsonData;
	}


	public EventData GetEventData()
	{


		EventDataParserHelper parseHelper = new EventDataParserHelper(eventJsonData);
		if (!parseHelper.isDataValid (eventJsonData))
		{
			return null;
		}

		foreach (string key in eventJsonData.Keys)
		{

			// A new object is made on each pass, but the method returns inside the loop, so at
			// most one event is ever built.
			EventData _dataObj = new EventData();

			JsonData data = eventJsonData[key];
			
			parseHelper = new EventDataParserHelper(data);

			// The cast throws unless "enabled" is a JSON boolean, unlike the "1" text checks in
			// the other parsers.
			bool enabled = (bool)data["enabled"];

			if (!enabled)
			{
				continue;
			}


			_dataObj.Id = int.Parse(key);
			_dataObj.Title = parseHelper.GetStringFromJson("title");
			_dataObj.Description = parseHelper.GetStringFromJson("description");
			_dataObj.Level = parseHelper.GetIntFromJson("level");
			_dataObj.Type = parseHelper.GetStringFromJson("type");
			_dataObj.Icon = parseHelper.GetStringFromJson("icon");
			_dataObj.Worlds = new DictInt_Int();
			// Example: "worlds": [3, 7] gives Worlds {0: 3, 1: 7}, where the keys are positions
			// and the values are the parsed numbers.
			for (int i = 0; i < data["worlds"].Count; i++) 
			{
				_dataObj.Worlds.Add(i, int.Parse(data["worlds"][i].ToString()));
			}
			// Routes stays null when the event has no "route" key.
			if(data.Keys.Contains("route"))
			{
				_dataObj.Routes = new System.Collections.Generic.List<MapOfTreasures>();
				foreach (string keyRoutes in data["route"].Keys)
				{
					MapOfTreasures _routes = new MapOfTreasures();
					_routes.Id = int.Parse(keyRoutes);
					_routes.Chest = new System.Collections.Generic.List<Chest>();
					foreach(string keyChest in data["route"][keyRoutes]["chest"].Keys)
					{
						JsonData jsonChest = data["route"][keyRoutes]["chest"][keyChest];
						parseHelper = new EventDataParserHelper(jsonChest);
						Chest _chest = new Chest();
						_chest.Time = parseHelper.GetIntFromJson("time");
						_chest.Treasures = parseHelper.GetStringFromJson("treasure");
						_chest.IconOpen = parseHelper.GetStringFromJson("iconClose");
						_chest.IconClose = parseHelper.GetStringFromJson("iconOpen");
						_chest.NeedMaterial = new System.Collections.Generic.List<NeedMaterial>();
						// Each element of the "resources" array becomes one NeedMaterial whose Id
						// is its array index.
						for(int i=0; i < (data["route"][keyRoutes]["chest"][keyChest]["openCond"]["resources"].Count); i++)
						{
							NeedMaterial _needMaterialGroup = new NeedMaterial();
							_needMaterialGroup.Id = i;
							_needMaterialGroup.RandomMaterial = new System.Collections.Generic.List<RandomMaterial>();
							// The inner loop runs once per entry of the "material" array, and each
							// pass reads index j of the "material", "from" and "to" arrays. The
							// arrays are expected to line up with that count.
							for(int j = 0; j < data["route"][keyRoutes]["chest"][keyChest]["openCond"]["resources"][i]["material"].Count; j++)
							{
								// The same resources element is fetched on every j pass; only the
								// index j into its parallel arrays changes.
								JsonData jsonRandomMaterial = data["route"][keyRoutes]["chest"][keyChest]["openCond"]["resources"][i];
								parseHelper = new EventDataParserHelper(jsonRandomMaterial);
								RandomMaterial _randomMaterial = new RandomMaterial();
								// A missing or bad value at index j logs an error and drops only
								// that RandomMaterial. For example, with material [5, 6], from [1]
								// and to [2], index 1 fails and the group keeps one entry.
								try
								{
									_randomMaterial.Material = int.Parse(jsonRandomMaterial["material"][j].ToString());
									_randomMaterial.From = int.Parse(jsonRandomMaterial["from"][j].ToString());
									_randomMaterial.To = int.Parse(jsonRandomMaterial["to"][j].ToString());
									_needMaterialGroup.RandomMaterial.Add(_randomMaterial);
								}
								catch
								{
									Debug.LogError("Something go wrong");
								}
							}
							_chest.NeedMaterial.Add(_needMaterialGroup);
						}
						_routes.Chest.Add(_chest);
					}
					_dataObj.Routes.Add(_routes);
				}
			}
			// Returning here means that enabled entries after the first one are never read.
			return _dataObj;
		}
		// Reached when the object has no entries or every entry is disabled.
		return null;
	}
}
/** Helper for event parsing
 */
public class EventDataParserHelper : JsonParserHelper 
{
	/// <summary>
	/// Points the inherited lookup methods at the given node, which may be the event object, one
	/// event, a chest or a resources element.
	/// </summary>
	public EventDataParserHelper(JsonData dataToSearch)
	{
		this.dataToSearch = dataToSearch;
	}
}
