/*
 * Event arguments that carry a quest ID, an item object and a string-keyed table of quest numbers
 * built from quest item data.
 */
using UnityEngine;
using System.Collections.Generic;

public class QuestEventArgs : System.EventArgs
{
	public int QuestID
	{
		get;
		set;
	}

	public Dictionary<string, int> missionData
	{
		get;
		set;
	}

	public GameObject Item
	{
		get;
		set;
	}

	/// <summary>
	/// Builds missionData from qData with "finished" and "level" first, then one entry per mission
	/// keyed "1" up to Count, so two missions give the keys finished, level, 1 and 2.
	/// </summary>
	public void InitializeQuestArgs(int qId, QuestItemData qData)
	{
		Dictionary<string, int> _missionData = new Dictionary<string, int> {
			{ "finished", qData.finish },
			{ "level", qData.level }
		};
		var count = qData.missionAndCount.Count;
		for(int i = 0; i < count; i++)
		{
			_missionData.Add((i+1).ToString(), qData.missionAndCount[i+1]);
		}
		QuestID = qId;
		missionData = _missionData;
	}
}
