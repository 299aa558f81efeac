/*
 * Starts a fade on the UIFadeController of the object named UIFader and signals sequence
 * completion after the same number of seconds. A target is required even though the fade does not
 * use it; without one, the act completes at once.
 */
using UnityEngine;
using System.Collections;
using TutorialScripts.NewCutScene.Focus;
using TutorialScripts.NewCutScene.Fade;
namespace TutorialScripts.NewCutScene.WalkTo
{
    public class FadeAct : BaseAct
    {

        public override void Execute(BaseParameters parameters)
        {
            base.Execute(parameters);

            if (parameters.Target == null)
            {
                this.Complete();
                return;
            }

            checkParalelComplete();
            UIFadeController uIFader = GameObject.Find("UIFader").GetComponent<UIFadeController>();
            // Time is set before Fade, so the fade and the completion wait both use
            // FadeParameteres.Time.
            uIFader.Time = ((FadeParameteres)parameters).Time;
            uIFader.Fade();
            this.StartCoroutine("delayedComplete");

        }

        public override void OnDestroyEvent()
        {
        }

        private IEnumerator delayedComplete()
        {
            yield return new WaitForSeconds(((FadeParameteres)parameters).Time);
            checkSequenceComplete();
        }
    }
}
