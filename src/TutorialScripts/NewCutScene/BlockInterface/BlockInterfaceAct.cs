/*
 * Puts the game into tutorial input mode and then completes at once. It turns on tutorial
 * raycasting, stops camera movement unless cameraOn is set, and disables all UIButton clicks
 * through a static flag.
 */
using UnityEngine;

namespace TutorialScripts.NewCutScene.BlockInterface
{
    public class BlockInterfaceAct : BaseAct
    {
        private Camera mainCamera;
        public override void Execute(BaseParameters parameters)
        {
            this.mainCamera = UnityEngine.Camera.main;

            base.Execute(parameters);
            if (parameters.Target == null)
            {
                Complete();
                return;
            }
            checkParalelComplete();
            var cameraControl = UnityEngine.Camera.main.GetComponent<CameraControl>();
            cameraControl.TutorialRaycastOn(true);
            // The cast requires this step's parameters to be a BlockInterfaceParameters.
            if (!((BlockInterfaceParameters)parameters).cameraOn)
            {
                cameraControl.MoveDisable = true;
            }
            UIButton.canBeClicked = false;
            onBlockComplete();
        }

        public override void OnDestroyEvent()
        {
        }

        private void onBlockComplete()
        {
            checkSequenceComplete();
        }
    }
}
