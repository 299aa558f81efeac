/*
 * Converts the "bonus" JSON section into a RetentionDataCollection keyed by numeric ID, keeping
 * only entries whose type is "MBox". For each kept entry, a helper bound to it reads the devel
 * block, and the time and main reward sid are parsed straight from the entry's "final" object.
 */
using GameDataModel;
using LitJson;
using System;

public class RetentionDataParser
{
	private JsonData retentionJsonData;
	public RetentionDataParser (JsonData jsonData)
	{
		this.retentionJsonData = jsonData;
	}

	public RetentionDataCollection GetRetentionData ()
	{
		var retentionDataCollection = new RetentionDataCollection ();
		RetentionJsonParserHelper retentionJsonHelper = new RetentionJsonParserHelper (retentionJsonData);   
		if (!retentionJsonHelper.isDataValid (retentionJsonData)) {
			return null;
		}

		foreach (string currentKey in retentionJsonData.Keys) {
			JsonData currentData = retentionJsonData [currentKey];
			retentionJsonHelper = new RetentionJsonParserHelper (currentData);
			bool isCommon = (currentData ["type"].ToString () == "MBox");
			if (!isCommon) {
				continue;
			}
			var currentRetentionData = new RetentionData ();
			currentRetentionData.devel = retentionJsonHelper.GetRetentionDevelFromJson();
			// Reads position 1 of "final" as the time and the first item of final.materials.m as
			// the reward sid. Non-integer text makes Int32.Parse throw, which stops the whole
			// parse.
			currentRetentionData.time = Int32.Parse(currentData["final"][1].ToString());
			currentRetentionData.mainRewardSid = Int32.Parse(currentData["final"]["materials"]["m"][0].ToString());
			retentionDataCollection.Add (Int32.Parse (currentKey), currentRetentionData);
		}
		return retentionDataCollection;
	}
}

public class RetentionJsonParserHelper : JsonParserHelper
{
	public RetentionJsonParserHelper (JsonData dataToSearch)
	{
		this.dataToSearch = dataToSearch;
	}
}
