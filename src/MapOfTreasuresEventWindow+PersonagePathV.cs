/*
 * Local positions the personage marker moves through for one treasure leg.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class MapOfTreasuresEventWindow
{
	[System.Serializable]
	private class PersonagePathV
	{
		public List<Vector3> path;
	}
}
