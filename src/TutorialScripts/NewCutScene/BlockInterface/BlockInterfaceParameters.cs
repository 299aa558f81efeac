/*
 * Step data for BlockInterfaceAct; cameraOn keeps camera movement enabled.
 */
using GameDataModel;

namespace TutorialScripts.NewCutScene.BlockInterface
{
    [System.Serializable]
    public class BlockInterfaceParameters : BaseParameters
    {
        public bool cameraOn;
    }
}
