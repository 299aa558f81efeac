/*
 * Per route, one path per treasure, indexed in step with Routes.
 */
using System.Collections.Generic;

public partial class MapOfTreasuresEventWindow
{
	[System.Serializable]
	private class PersonageRoute
	{
		public List<PersonagePathV> treasure;
	}
}
