/*
 * Reads fair definitions and their guest units from the same storage object. GetFairData keeps
 * enabled entries typed "Fair" and fills the begin and end times from the "androidTime" object
 * plus four bars. GetSmiles keeps enabled entries typed "Guest" and fills the kick, feed and three
 * level treasures. Both methods scan every entry and return null when the validity check fails.
 * FairParserHelper.GetBar reads one numbered bar along with its four reward treasures.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using GameDataModel;

public class FairDataParser
{
	/// <summary>
	/// Type strings are compared exactly, letter case included, against each entry's "type".
	/// </summary>
	public const string FAIR_TYPE = "Fair";
	public const string FAIR_SMILE_TYPE = "Guest";
	/// <summary>
	/// Key of the object that holds the "begin" and "end" times.
	/// </summary>
	public const string BEGIN_TIME = "androidTime";

	private JsonData jsonData;
	
	public FairDataParser (JsonData jsonData)
	{
		this.jsonData = jsonData;
	}
	
	public List<FairData> GetFairData()
	{
		List<FairData> datas = new List<FairData> ();

		FairParserHelper parseHelper = new FairParserHelper (jsonData);
		if (!parseHelper.isDataValid (jsonData))
		{
			return null;
		}

		foreach (string key in jsonData.Keys)
		{		
			
			JsonData data = jsonData[key];
			
			parseHelper = new FairParserHelper(data);
			
			bool enabled = data["enabled"].ToString() == "1";

			if(!enabled || data ["type"].ToString() != FAIR_TYPE)
			{
				continue;
			}

			FairData fair = new FairData();

			fair.fairSid = int.Parse(key);
			// The times are parsed from text as int, so a value outside the int range throws and
			// stops the parse.
			fair.beginTime = int.Parse(data[BEGIN_TIME]["begin"].ToString());
			fair.endTime = int.Parse(data[BEGIN_TIME]["end"].ToString());

			// Bars "1" to "4" are read by fixed names; bar keys outside that set are ignored.
			fair.bars = new FairBarData[4];
			fair.bars[0] = parseHelper.GetBar("1");
			fair.bars[1] = parseHelper.GetBar("2");
			fair.bars[2] = parseHelper.GetBar("3");
			fair.bars[3] = parseHelper.GetBar("4");

			datas.Add(fair);
		}

		return datas;
	}

	public List<FairSmileData> GetSmiles ()
	{
		List<FairSmileData> datas = new List<FairSmileData> ();
		
		FairParserHelper parseHelper = new FairParserHelper (jsonData);
		if (!parseHelper.isDataValid (jsonData))
		{
			return null;
		}
		
		foreach (string key in jsonData.Keys)
		{		
			
			JsonData data = jsonData[key];
			
			parseHelper = new FairParserHelper(data);
			
			bool enabled = data["enabled"].ToString() == "1";
			
			if(!enabled || data["type"].ToString() != FAIR_SMILE_TYPE)
			{
				continue;
			}
			
			FairSmileData smile = new FairSmileData();
			
			smile.unitSid = int.Parse(key);
			smile.kickSid = parseHelper.GetIntFromJson("kick");
			
			// A second helper scoped to the "feed" object, so "sid" and "maxCount" are read from
			// it rather than from the entry.
			JsonParserHelper feedParser = new FairParserHelper(data["feed"]);
			smile.feedSid = feedParser.GetIntFromJson("sid");
			smile.feedCount = feedParser.GetIntFromJson("maxCount");

			// Levels "1" to "3" map to indices 0 to 2.
			smile.treasures = new string[3];
			smile.treasures[0] = data["levels"]["1"]["treasure"].ToString();
			smile.treasures[1] = data["levels"]["2"]["treasure"].ToString();
			smile.treasures[2] = data["levels"]["3"]["treasure"].ToString();
			
			datas.Add(smile);
		}
		
		return datas;
	}
}

public class FairParserHelper : JsonParserHelper 
{
	public FairParserHelper(JsonData dataToSearch)
	{
		this.dataToSearch = dataToSearch;
	}

	/// <summary>
	/// Reads dataToSearch["bars"][num], so the helper must be built on one fair entry, not on the
	/// whole storage object. The rewards at 25, 50, 75 and 100 fill treasures indices 0 to 3 in
	/// that order.
	/// </summary>
	public FairBarData GetBar (string num)
	{
		FairBarData bar = new FairBarData ();

		JsonData data = dataToSearch ["bars"] [num];

		bar.kicks = int.Parse (data ["kicks"].ToString());
		bar.material = int.Parse(data["material"].ToString());
		bar.treasures = new string[4];
		bar.treasures[0] = data ["rew25"] [ "treasure"].ToString();
		bar.treasures[1] = data ["rew50"] [ "treasure"].ToString();
		bar.treasures[2] = data ["rew75"] [ "treasure"].ToString();
		bar.treasures[3] = data ["rew100"] [ "treasure"].ToString();

		return bar;
	}
}
