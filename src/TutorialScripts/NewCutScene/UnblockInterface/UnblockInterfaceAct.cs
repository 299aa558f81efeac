/*
 * Cutscene step that gives control back to the player. It turns off tutorial raycasting on the
 * main camera, leaves the teach phase, re-enables camera movement and lets UI buttons be clicked
 * again. It then completes at once. A null target completes without unblocking anything.
 */
using UnityEngine;

namespace TutorialScripts.NewCutScene.UnblockInterface
{
    public class UnblockInterfaceAct : BaseAct
    {
        Camera mainCamera;

        public override void Execute(BaseParameters parameters)
        {
            mainCamera = Camera.main;
            base.Execute(parameters);

            if (parameters.Target == null)
            {
                Complete();
                return;
            }
            checkParalelComplete();

            // Taken from Camera.main, the same camera stored in mainCamera.
            var GUICamera = Camera.main.GetComponent<CameraControl>();
            GUICamera.TutorialRaycastOn(false);
            WorldManager.instance.teachPhase = TeachPhase.NOT_TEACH;
            GUICamera.MoveDisable = false;
            // A static flag, so this affects every UIButton.
            UIButton.canBeClicked = true;

            onUnblockComplete();
        }

        public override void OnDestroyEvent()
        {
            
        }

        void onUnblockComplete()
        {
            checkSequenceComplete();
        }
    }
}
