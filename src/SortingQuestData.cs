/*
 * Orders quests of type 9 before all others, and by ascending ID within each group, so type 9 with
 * ID 7 comes before type 2 with ID 1.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameDataModel;

public class SortingQuestData : IComparer<QuestData>
{
    public int Compare(QuestData x, QuestData y)
    {
		if((x.type == 9) && (x.type == y.type))
		{
			return x.ID.CompareTo(y.ID);
		}
		else if (x.type == 9)
		{
			return -1;
		}
		else if (y.type == 9)
		{
			return 1;
		}
		else
		{
			return  x.ID.CompareTo(y.ID);
		}
    }
}
