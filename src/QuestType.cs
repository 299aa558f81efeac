/// <summary>
/// Quest kinds as int constants 0 to 9 rather than an enum, so any int is accepted where one is
/// expected.
/// </summary>
public static class QuestType
{
    public const int QUEST = 0;
    public const int DIALOG = 1;
    public const int CHAPTER_START = 2;
    public const int REMINDER = 3;
    public const int CHAPTER_END = 4;
    public const int SECRET = 5;
    public const int STORY = 6;
    public const int NARRATIVE = 7;
    public const int CUT_SCENE = 8;
    public const int TIMER = 9;
}
