/*
 * Turns a JSON object of storage entries, keyed by numeric ID strings, into a
 * ResourceDataCollection. GetResourcesData first checks the whole section through a helper. It
 * then walks the entries with a fresh helper bound to each one, so every GetIntFromJson,
 * GetStringFromJson and GetDictIntFromJson call reads fields of the current entry only.
 */
using GameDataModel;
using LitJson;
using UnityEngine;


/// <summary>
/// Resources data parser.
/// </summary>
public class ResourcesDataParser
{
	private JsonData resourcesJsonData;

	/// <summary>
	/// Initializes a new instance of the <see cref="ResourcesDataParser"/> class.
	/// </summary>
	/// <param name="jsonData">Json data.</param>
	public ResourcesDataParser (JsonData jsonData)
	{
		resourcesJsonData = jsonData;
	}

	/// <summary>
	/// Gets the resources data.
	/// </summary>
	/// <returns>The resources data.</returns>
	public ResourceDataCollection GetResourcesData ()
	{
		ResourceDataCollection resourcesData = new ResourceDataCollection ();

		ResourcesJsonParserHelper resourceJsonHelper = new ResourcesJsonParserHelper (resourcesJsonData);   
		// An invalid section returns null rather than an empty collection, so the model's field
		// ends up null.
		if (!resourceJsonHelper.isDataValid (resourcesJsonData)) {
			return null;
		}


		foreach (string currentKey in resourcesJsonData.Keys) {
			JsonData currentData = resourcesJsonData [currentKey];
			// The helper is rebound per entry, because the section-level helper would read fields
			// from the wrong object.
			resourceJsonHelper = new ResourcesJsonParserHelper (currentData);
			bool isTypeResource = (currentData ["type"].ToString () == "Resource");
			// Only "0" excludes an entry here, so "enabled":"2" is kept, while the shop, techno
			// and decor parsers require exactly "1". The type must be exactly "Resource".
			if ((!isTypeResource) || (currentData ["enabled"].ToString () == "0"))
				continue;
			ResourceData currentResourceData = new ResourceData ();
			// int.Parse throws on a non-numeric key, which aborts the whole parse.
			currentResourceData.ID = int.Parse (currentKey);
			currentResourceData.Base = resourceJsonHelper.GetIntFromJson ("base");
			currentResourceData.Capacity = resourceJsonHelper.GetIntFromJson ("capacity");
			currentResourceData.FTreasure = resourceJsonHelper.GetStringFromJson ("ftreasure");
			currentResourceData.JobTime = resourceJsonHelper.GetIntFromJson ("jobtime");
			currentResourceData.Kicks = resourceJsonHelper.GetDictIntFromJson ("kick");
			currentResourceData.Require = resourceJsonHelper.GetDictIntFromJson ("require");
			currentResourceData.Level = resourceJsonHelper.GetIntFromJson ("level");
			currentResourceData.Outs = resourceJsonHelper.GetDictIntFromJson ("outs");
			currentResourceData.Preview = resourceJsonHelper.GetStringFromJson ("preview");
			currentResourceData.Price = resourceJsonHelper.GetDictIntFromJson ("price");
			currentResourceData.Treasure = resourceJsonHelper.GetStringFromJson ("treasure");
			currentResourceData.View = resourceJsonHelper.GetStringFromJson ("view");
			currentResourceData.Visible = resourceJsonHelper.GetIntFromJson ("visible");
			currentResourceData.InfiniteCapacity = resourceJsonHelper.GetIntFromJson ("infiniteCapacity");

			resourcesData.Add (int.Parse (currentKey), currentResourceData);
		}
		return resourcesData;
	}
}

public class ResourcesJsonParserHelper : JsonParserHelper
{
	/// <summary>
	/// Only binds the JSON object that the inherited read methods search.
	/// </summary>
	public ResourcesJsonParserHelper (JsonData dataToSearch)
	{
		this.dataToSearch = dataToSearch;
	}
}
