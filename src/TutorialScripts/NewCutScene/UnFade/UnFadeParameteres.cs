/*
 * Holds the unfade duration in seconds, used for both the fade and the wait.
 */
namespace TutorialScripts.NewCutScene.UnFade
{
    [System.Serializable]
    public class UnFadeParameteres : BaseParameters
    {
        public float Time = 2.5f;
    }
}
