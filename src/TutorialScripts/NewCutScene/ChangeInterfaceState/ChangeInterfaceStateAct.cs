/*
 * Switches the interface to the step's State and reports sequence completion 0.2 seconds later,
 * giving the switch time to play out.
 */
using System.CodeDom;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TutorialScripts.NewCutScene.ChangeInterfaceState
{
    public class ChangeInterfaceStateAct : BaseAct
    {
        private GameObject instantiateArrow;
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
            InterfaceManager.instance.SwitchInterface(((ChangeInterfaceStateParameters)parameters).State);
            // The coroutine is started by method name, so renaming onIterfaceHideComplete requires
            // updating this string.
            StartCoroutine("onIterfaceHideComplete");
        }

        public override void OnDestroyEvent()
        {
        }

        private IEnumerator onIterfaceHideComplete()
        {
            yield return new WaitForSeconds(0.2f);
            checkSequenceComplete();
        }
    }
}
