/*
 * Cutscene step that clears a screen fade. It finds the object named UIFader, gives its controller
 * the configured duration and calls Unfade. It then completes after that same number of seconds. A
 * null target completes at once.
 */
using System.Collections;
using UnityEngine;

namespace TutorialScripts.NewCutScene.UnFade
{
    public class UnFadeAct : BaseAct
    {
        public override void Execute(BaseParameters parameters)
        {
            base.Execute(parameters);

            if (parameters.Target == null)
            {
                Complete();
                return;
            }
            checkParalelComplete();

            // GameObject.Find sees only active objects and is called twice here.
            GameObject.Find("UIFader").GetComponent<UIFadeController>().Time = ((UnFadeParameteres)this.parameters).Time;
            GameObject.Find("UIFader").GetComponent<UIFadeController>().Unfade();

            // Started by name string, so renaming delayedComplete stops it from running without
            // any compile error.
            StartCoroutine("delayedComplete");
        }

        public override void OnDestroyEvent()
        {
           
        }

        IEnumerator delayedComplete()
        {
            yield return new WaitForSeconds(((UnFadeParameteres)this.parameters).Time);
            checkSequenceComplete();
        }
    }
}
