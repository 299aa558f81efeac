/*
 * Shows an animated finger that slides between two points, either over the product field window or
 * over a scene object. Execute picks a coroutine by WindowTypeName. Each coroutine waits half a
 * second, then adds a FingerSlideTipController to the target and stores it in
 * HelpManager.Instance.fingerSlideTip. That field acts as one shared slot: if it is already
 * filled, the coroutine does nothing. OnDestroyEvent unhandles whatever finger the slot holds.
 */
using System.Collections;
using TutorialScripts.NewCutScene.UIHighlight;
using UnityEngine;

namespace TutorialScripts.NewCutScene.Hand
{
    public class HandAct : BaseAct
    {
        Camera mainCamera;
        GameObject anchorForArrow;
        public override void Execute(BaseParameters parameters)
        {
            base.Execute(parameters);
            mainCamera = Camera.main;

            if (parameters.Target == null)
            {
                this.Complete();
                return;
            }

            checkParalelComplete();

            // Only ProductFieldWindow and NaN are handled. Any other window type throws, after
            // checkParalelComplete has already run.
            switch (((HandParameters)this.parameters).WindowTypeName)
            {
                case UIHighlightParameters.WindowType.ProductFieldWindow:
                    this.StartCoroutine(HandProductFieldWindow());
                    break;
                case UIHighlightParameters.WindowType.NaN:
                    this.StartCoroutine(SetGameObjectHandOn());
                    break;
                default:
                    throw new System.Exception("Unknown WindowType");
            } 
        }

        public override void OnDestroyEvent()
        {
            // The shared slot is released without checking which act filled it.
            if (HelpManager.Instance.fingerSlideTip != null)
            {
                HelpManager.Instance.fingerSlideTip.UnHandle();
            }
        }

        IEnumerator HandProductFieldWindow()
        {
            // The slot check runs after the 0.5 s wait, so a finger created by another act during
            // the wait makes this coroutine skip.
            yield return new WaitForSeconds(0.5f);
            if (HelpManager.Instance.fingerSlideTip != null)
            {
                yield break;
            }

            // The controller is a component on the target, so destroying the target GameObject
            // also removes the finger controller.
            HelpManager.Instance.fingerSlideTip = parameters.Target.AddComponent<FingerSlideTipController>();
            // The UI variant passes the target as the first argument, uses the UI finger asset and
            // a scale of 0.005, against 0.8 in the scene variant. The new Vector3s carry
            // FromPosition and ToPosition over unchanged.
            HelpManager.Instance.fingerSlideTip.Initialize(
                                                               parameters.Target,
                                                               TutorialResources.instance.uiTutorialFinger,
                                                               new Vector3((parameters as HandParameters).FromPosition.x,
                                                                           (parameters as HandParameters).FromPosition.y,
                                                                           (parameters as HandParameters).FromPosition.z),
                                                               new Vector3((parameters as HandParameters).ToPosition.x,
                                                                           (parameters as HandParameters).ToPosition.y,
                                                                           (parameters as HandParameters).ToPosition.z),
                                                               new Vector3(0.005f, 0.005f, 1f),
                                                               new Vector3(0.5f, 0.5f, 1f)
                                                               );

            HelpManager.Instance.fingerSlideTip.Handle();
        }

        private void onDestroyComplete()
        {   
            checkSequenceComplete();
        }



        IEnumerator SetGameObjectHandOn()
        {
            yield return new WaitForSeconds(0.5f);
            if (HelpManager.Instance.fingerSlideTip != null)
            {
                yield break;
            }

            // FromPosition is the default start. When SID is positive, the start becomes the
            // target's current world position instead: SID 0 keeps FromPosition, while SID 7
            // starts at the target.
            Vector3 startPos = (parameters as HandParameters).FromPosition;
            if(parameters.SID > 0)
            {
                startPos = parameters.Target.transform.position;
            }

            HelpManager.Instance.fingerSlideTip = parameters.Target.AddComponent<FingerSlideTipController>();
            // Passes null instead of the target as the first argument, uses the scene finger asset
            // and a scale of 0.8.
            HelpManager.Instance.fingerSlideTip.Initialize(
                                                               null,
                                                               TutorialResources.instance.tutorialFinger,
                                                               new Vector3(startPos.x,
                                                                           startPos.y,
                                                                           startPos.z),
                                                               new Vector3((parameters as HandParameters).ToPosition.x,
                                                                           (parameters as HandParameters).ToPosition.y,
                                                                           (parameters as HandParameters).ToPosition.z),
                                                               new Vector3(0.8f, 0.8f, 1f),
                                                               new Vector3(0.5f, 0.5f, 1f)
                                                               );

            HelpManager.Instance.fingerSlideTip.Handle();
        }

    }
}
