/*
 * Marker type with no settings of its own; the step uses only the base target fields.
 */
namespace TutorialScripts.NewCutScene.UnblockInterface
{
    [System.Serializable]
    public class UnblockInterfaceParameters : BaseParameters
    {
    }
}
