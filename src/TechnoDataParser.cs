/*
 * Converts the "storage" JSON section into a TechnoDataCollection keyed by numeric ID. After a
 * section-level validity check, each entry must carry "enabled", have it equal "1" and have type
 * "Techno". Entries that pass are read through a helper bound to that entry.
 */
using GameDataModel;
using System;
using CustomLogger;

/// <summary>
/// Techno data parser.
/// </summary>
public class TechnoDataParser
{
	private readonly LitJson.JsonData technoJsonData;

	/// <summary>
	/// Initializes a new instance of the <see cref="TechnoDataParser"/> class.
	/// </summary>
	/// <param name="jsonData">Json data.</param>
	public TechnoDataParser (LitJson.JsonData jsonData)
	{
		technoJsonData = jsonData;
	}

    public TechnoDataCollection GetTechnoData ()
    {
        var technoData = new TechnoDataCollection ();
        TechnoJsonParserHelper technoJsonHelper = new TechnoJsonParserHelper (technoJsonData);   
        if (!technoJsonHelper.isDataValid (technoJsonData)) {
            // An invalid section returns null, and TechnoDataModels then treats every lookup as an
            // error.
            return null;
        }

        foreach (var currentKey in technoJsonData.Keys) {
            var currentData = technoJsonData [currentKey];
            technoJsonHelper = new TechnoJsonParserHelper (currentData);

            // Checked before indexing "enabled", so an entry without it is logged and skipped
            // instead of reaching the indexer.
            if (!currentData.Keys.Contains ("enabled")) {
                DebugLogger.Log (this, "Key not found!");
                continue;
            }

            var isCommon = (currentData ["enabled"].ToString () == ("1"));
            if (!isCommon)
                continue;
            // The match is exact, so "techno" in another case is skipped.
            if (!(currentData ["type"].ToString () == "Techno"))
                continue;
            var itemTechnoData = new TechnoData ();
            itemTechnoData.ID = int.Parse (currentKey);
            itemTechnoData.Preview = technoJsonHelper.GetStringFromJson ("preview");
            itemTechnoData.View = technoJsonHelper.GetStringFromJson ("view");
            itemTechnoData.Visible = technoJsonHelper.GetIntFromJson ("visible");
            itemTechnoData.Base = technoJsonHelper.GetIntFromJson ("base");
            itemTechnoData.Foods = technoJsonHelper.GetDictIntFromJson ("foods");
            itemTechnoData.Time = technoJsonHelper.GetIntFromJson ("time");
            itemTechnoData.Capacity = technoJsonHelper.GetIntFromJson ("capacity");
            itemTechnoData.IsPremium = technoJsonHelper.GetBoolFromJson ("premium");
            // Stored under the same parsed key as ID, so TechnoDataModels.GetTechno(ID) finds it.
            technoData.Add (int.Parse (currentKey), itemTechnoData);
        }
       
        return technoData;
    }
}

/// <summary>
/// Techno json parser helper.
/// </summary>
public class TechnoJsonParserHelper : JsonParserHelper
{
	/// <summary>
	/// Only binds the object whose fields the inherited readers search.
	/// </summary>
	public TechnoJsonParserHelper (LitJson.JsonData dataToSearch)
	{
		this.dataToSearch = dataToSearch;
	}
}
