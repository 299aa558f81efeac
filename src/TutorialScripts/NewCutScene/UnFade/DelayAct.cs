/*
 * Waits for the Time value of its parameters, then signals sequence completion. Unlike most acts,
 * it runs without checking for a target.
 */
using System.Collections;
using UnityEngine;

namespace TutorialScripts.NewCutScene.UnFade
{
    public class DelayAct : BaseAct
    {
        public override void OnDestroyEvent()
        {
        }

        public override void Execute(BaseParameters parameters)
        {
            base.Execute(parameters);

            checkParalelComplete();

            // Started by name, so the string must match the coroutine method's name exactly.
            this.StartCoroutine("delayedComplete");

        }

        private IEnumerator delayedComplete()
        {
            yield return new WaitForSeconds(((UnFadeParameteres)parameters).Time);
            checkSequenceComplete();
        }
    }
}
