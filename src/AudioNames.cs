using System.Collections.Generic;

/// <summary>
/// Priority of each game sound when every audio source is busy: a sound replaces one of lower
/// priority. Clicks rank lowest, rewards and progress highest; an unknown clip gets 0 and only
/// plays on a free source.
/// </summary>
public static class AudioNames
{
    private static readonly Dictionary<string, int> priorities = new Dictionary<string, int>
    {
        {"Click", 1},
        {"ArrowClick", 1},
        {"WindowOpen", 2},
        {"WindowClose", 2},
        {"MaterialFly", 2},
        {"Plant", 3},
        {"DuckShooted", 3},
        {"FruitShooted", 3},
        {"TreasureCollect", 4},
        {"ItemWow", 4},
        {"FinishBuilding", 4},
        {"NewQuest", 5},
        {"QuestDone", 5},
        {"LevelUp", 6}
    };

    public static int GetAudioPriority(string clipName)
    {
        int priority;
        if (clipName != null && priorities.TryGetValue(clipName, out priority))
            return priority;

        return 0;
    }
}
