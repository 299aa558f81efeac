/*
 * Describes one search rule for a storage item: a condition code from the constants below, a
 * target number and optional text. Each unset number is NOT_SET (-1).
 */
using System;
using UnityEngine;

namespace GameDataModel
{
	[Serializable]
	public class SearchParameter
	{
		public const int NOT_SET = -1;
		public const int NOWHERE = 0;
		public const int ISLANDS = 1;
		public const int SHOP = 2;
		public const int STOCK = 3;
		public const int COLLECTION = 4;
		public const int ANOTHER_WORLD = 5;
		public const int QUEST = 6;
		public const int EVENT = 7;
		public const int MINIGAME = 8;
		public const int RATING = 9;

		public int condition = NOT_SET;
		public int target = NOT_SET;
		public string additional = string.Empty;

		/// <summary>
		/// Passing null explicitly for additional still stores null, because the default only
		/// applies when the argument is omitted.
		/// </summary>
		public SearchParameter (int condition = NOT_SET, int  target = NOT_SET, string additional = "")
		{ //By default field <additional> is empty string but not null
			this.condition = condition;
			this.target = target;
			this.additional = additional;
		}
	}
}
