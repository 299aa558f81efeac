/// <summary>
/// Text of the quest tip: what the quest's first mission asks for.
/// </summary>
public static class QuestTextDecoder
{
	public static string GetTipText(int questId)
	{
		GameDataModel.QuestData quest = GameData.GetModel<GameDataModel.QuestDataModel>().GetQuest(questId);
		if (quest == null)
		{
			return string.Empty;
		}

		GameDataModel.QuestData.MissionData mission = quest.GetMission(1);
		string key = mission != null ? mission.title : quest.description;
		return Lang.localeDictionary[key];
	}
}
