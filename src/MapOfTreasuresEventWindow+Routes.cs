/*
 * Treasure items on one map route, indexed by treasure position.
 */
using System.Collections.Generic;

public partial class MapOfTreasuresEventWindow
{
	[System.Serializable]
	private class Routes
	{
		public List<MapOfTreasuresEventItem> treasures;
	}
}
