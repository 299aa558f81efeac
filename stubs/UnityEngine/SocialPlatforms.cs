// Stand-in for the engine's social API (UnityEngine.SocialPlatforms): the achievement interface that game services hand back.
namespace UnityEngine.SocialPlatforms
{
    public interface IAchievement
    {
        string id { get; set; }
        double percentCompleted { get; set; }
        bool completed { get; }
    }
}
