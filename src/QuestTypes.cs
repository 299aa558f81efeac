/// <summary>
/// Quest kinds that come without missions: cut scenes with the heroes and dialog quests.
/// </summary>
public enum QuestTypes
{
    Quest_FullWork = QuestType.DIALOG,
    Quest_CartoonHeroes = QuestType.CUT_SCENE
}
