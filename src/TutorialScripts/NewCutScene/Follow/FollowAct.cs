/*
 * Makes the main camera's CameraControl follow the target and signals sequence completion
 * immediately, without waiting for any camera movement. With no target, the act completes at once.
 */
using UnityEngine;

namespace TutorialScripts.NewCutScene.Follow
{
    public class FollowAct : BaseAct
    {
        Camera mainCamera;

        public override void Execute(BaseParameters parameters)
        {
            mainCamera = Camera.main;
            base.Execute(parameters);

            if (parameters.Target == null)
            {
                this.Complete();
                return;
            }

            checkParalelComplete();

            CameraControl camControl = Camera.main.GetComponent<CameraControl>();

            camControl.Follow(parameters.Target);

            // Completion is reported in the same call that starts the follow.
            onFollowComplete();
        }



        public override void OnDestroyEvent()
        {
        }

        private void onFollowComplete()
        {
            checkSequenceComplete();
        }
    }
}
