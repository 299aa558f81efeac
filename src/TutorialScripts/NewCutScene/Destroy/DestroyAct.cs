/*
 * Destroys the step's target object, then completes.
 */
using UnityEngine;

namespace TutorialScripts.NewCutScene.Destroy
{
    public class DestroyAct : BaseAct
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
            // Unity destroys the object later in the frame, so this component, which sits on the
            // target, still runs the completion below.
            Destroy(this.parameters.Target);
            onDestroyComplete();
        }

        public override void OnDestroyEvent()
        {
        }

        private void onDestroyComplete()
        {
            checkSequenceComplete();
        }
    }
}
