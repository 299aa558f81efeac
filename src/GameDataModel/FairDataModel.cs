/*
 * Model for fairs and their guest units. ParseData stores both lists from the "storage" node and
 * drops the id dictionaries. GetSmile and GetFair rebuild those dictionaries lazily on first use
 * after a parse, so later lookups go by sid without scanning. GetFairList returns fair sids from
 * the same dictionary.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace GameDataModel
{
	[System.Serializable]
	public class FairDataModel : BaseModel
	{
		[SerializeField]
		private List<FairData> fairList;
		[SerializeField]
		private List<FairSmileData> smileList;
		private Dictionary<int, FairSmileData> smileDic;
		private Dictionary<int, FairData> fairDic;
		
		protected override void ParseData (LitJson.JsonData jsonData)
		{
			FairDataParser cdp = new FairDataParser (jsonData ["storage"]);
			
			// Both caches are reset so they are rebuilt from the new data.
			smileDic = null;
			fairDic = null;
			fairList = cdp.GetFairData ();
			smileList = cdp.GetSmiles ();
		}

		public FairSmileData GetSmile(int unitSid)
		{
			if(smileDic == null)
			{
				smileDic = new Dictionary<int, FairSmileData>();
				foreach(FairSmileData smile in smileList)
				{
					// Dictionary.Add throws ArgumentException if two guests share a unitSid.
					smileDic.Add(smile.unitSid,smile);
				}
			}
			if(smileDic.ContainsKey(unitSid))
			{
				return smileDic[unitSid];
			}
			return null;
		}

		public FairData GetFair(int unitSid)
		{
			NewFairDictionary ();

			if(fairDic.ContainsKey(unitSid))
			{
				return fairDic[unitSid];
			}
			return null;
		}

		/// <summary>
		/// Builds fairDic from fairList only when it is null; a duplicate fairSid makes Add throw.
		/// </summary>
		private void NewFairDictionary ()
		{
			if(fairDic == null)
			{
				fairDic = new Dictionary<int, FairData>();
				foreach(FairData fair in fairList)
				{
					fairDic.Add(fair.fairSid,fair);
				}
			}
		}

		public List<int> GetFairList()
		{
			NewFairDictionary ();

			// Sids come in dictionary enumeration order, which is not guaranteed to match
			// fairList.
			return fairDic.Select(s=>s.Key).ToList();
		}
	}
	
	[System.Serializable]
	public class FairData
	{
		public int fairSid;
		public int beginTime;
		public int endTime;
		public FairBarData[] bars;

		/// <summary>
		/// Returns the first bar whose material matches, or null when none does.
		/// </summary>
		public FairBarData GetBarBySid (int materialSid)
		{
			foreach(FairBarData bar in bars)
			{
				if(bar.material == materialSid)
				{
					return bar;
				}
			}
			return null;
		}
	}
	
	[System.Serializable]
	public class FairBarData
	{
		public int kicks;
		public int material;
		public string[] treasures;
	}

	[System.Serializable]
	public class FairSmileData
	{
		public int unitSid;
		public int gemColor;
		public int feedSid;
		/// <summary>
		/// feedCount, kickCount, outSid and outCounts keep these defaults unless set. The parser
		/// overwrites feedCount but does not set kickCount, gemColor, outSid or outCounts.
		/// </summary>
		public int feedCount = 1;
		public int kickSid;
		public int kickCount = 1;
		public string[] treasures;
		public int outSid = 100;
		public int[] outCounts = new int[] { 1, 2, 3 };
	}
}
