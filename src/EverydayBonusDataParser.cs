/*
 * Turns a JSON array of daily bonus entries into an EverydayBonusDataCollection keyed by day,
 * without any validity check. Each field is parsed in its own try block, so a bad field logs a
 * warning and falls back to a default instead of stopping the parse.
 */
using UnityEngine;
using GameDataModel;
using LitJson;

public class EverydayBonusDataParser 
{
	private JsonData ebJsonData;
	
	public EverydayBonusDataParser(JsonData jsonData)
	{
		ebJsonData = jsonData;
	}
	
	public EverydayBonusDataCollection GetEBData()
	{	
		EverydayBonusDataCollection _dataObj= new EverydayBonusDataCollection();

		for (int i = 0; i < ebJsonData.Count; i++)
		{
			EverydayBonusData eb = new EverydayBonusData ();
			eb.Bonus = new DictInt_Int ();
			try{
				eb.Day = int.Parse (ebJsonData [i]["day"].ToString ());
			}catch{
				Debug.LogWarning("Error day number");
				// With Day falling back to 1, a broken entry and a real day 1 entry both use key 1
				// when added below.
				eb.Day = 1;
			}
			try{
				eb.View = ebJsonData [i]["view"].ToString ();
			}catch{
				Debug.LogWarning("Error view");
				eb.View = "cents";
			}
			try{
				foreach (string key in ebJsonData [i]["bonus"].Keys)
				{
					eb.Bonus.Add (int.Parse (key), int.Parse (ebJsonData [i] ["bonus"] [key].ToString ()));
				}
			}catch{
				Debug.LogWarning("Error bonus");
				// A bad key or count discards every pair already read for this entry and leaves
				// Bonus null.
				eb.Bonus = null;
			}
			_dataObj.Add (eb.Day, eb);
		}
		
		return _dataObj;
	}
}
