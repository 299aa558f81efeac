/*
 * Step data for DestroyAct; it adds nothing to the base fields.
 */
using GameDataModel;

namespace TutorialScripts.NewCutScene.Destroy
{
    [System.Serializable]
    public class DestroyParameters : BaseParameters
    {
    }
}
