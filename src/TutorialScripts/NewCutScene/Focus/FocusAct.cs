/*
 * Pans the main camera's CameraControl to a point and signals sequence completion once the pan
 * duration has passed. A non-zero Position in FocusParameters takes priority over the target's
 * world position. With no target, the act completes at once without moving the camera.
 */
using System.Collections;
using UnityEngine;

namespace TutorialScripts.NewCutScene.Focus
{
    public class FocusAct : BaseAct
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

            // Vector3.zero stands for "unset", so a focus on the world origin itself falls back to
            // the target's position.
            if(((FocusParameters)this.parameters).Position != Vector3.zero)
            {
                camControl.Focus(((FocusParameters)this.parameters).Position, ((FocusParameters)this.parameters).Time);
            }
            else
            {
                camControl.Focus(parameters.Target.transform.position, ((FocusParameters)this.parameters).Time);
            }
            
            this.StartCoroutine(onMoveComplete());

        }



        public override void OnDestroyEvent()
        {
        }

        private IEnumerator onMoveComplete()
        {
            // Waits 0.1 s beyond the focus duration; with the default Time of 2.5, completion
            // comes after 2.6 s.
            yield return new WaitForSeconds(((FocusParameters)parameters).Time + 0.1f);
            checkSequenceComplete();
        }
    }
}
