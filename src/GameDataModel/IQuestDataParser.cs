/*
 * Source that parses and returns all quests as a QuestData array.
 */
namespace GameDataModel
{
    public interface IQuestDataParser
    {
        QuestData[] GetQuestData();
    }
}
