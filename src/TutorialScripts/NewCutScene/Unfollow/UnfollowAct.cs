/*
 * Cutscene step that stops the main camera from following anything by passing null to Follow, then
 * completes at once. A null target completes without touching the camera.
 */
using UnityEngine;

namespace TutorialScripts.NewCutScene.Unfollow
{
    public class UnfollowAct : BaseAct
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

            var GUICamera = Camera.main.GetComponent<CameraControl>();
            GUICamera.Follow(null);

            onFollowComplete();
        }

        public override void OnDestroyEvent()
        {
           
        }

        void onFollowComplete()
        {
            checkSequenceComplete();
        }
    }
}
