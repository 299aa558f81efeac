using GameDataModel;

namespace Others
{
	/// <summary>
	/// Names for the SearchParameter.condition codes that FindUtil switches on; a "nowhere" item
	/// shows a notification instead.
	/// </summary>
	public static class SearchType
	{
		public const int NOTIFICATION = SearchParameter.NOWHERE;
		public const int LAND = SearchParameter.ISLANDS;
		public const int SHOP = SearchParameter.SHOP;
		public const int STOCK = SearchParameter.STOCK;
		public const int COLLECTION = SearchParameter.COLLECTION;
		public const int ANOTHERWORLD = SearchParameter.ANOTHER_WORLD;
		public const int QUEST = SearchParameter.QUEST;
		public const int EVENT = SearchParameter.EVENT;
		public const int MINIGAME = SearchParameter.MINIGAME;
		public const int GAMERATING = SearchParameter.RATING;
	}
}
