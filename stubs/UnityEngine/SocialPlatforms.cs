// Stand-in for the engine's social API (UnityEngine.SocialPlatforms): the achievement type that src's game-service interface names.
namespace UnityEngine.SocialPlatforms
{
    // src only passes achievements along; no member of it is read.
    public interface IAchievement
    {
    }
}
