/*
 * Cutscene step that animates its target's alpha, local position or scale with tween components,
 * then reports completion after the configured time. Execute picks the coroutine by TweenTypeName.
 * Each coroutine adds its tweens, waits Time seconds, destroys them and calls
 * checkSequenceComplete. A null target or the NaN type completes at once through Complete.
 * Position or Scale with a zero ToVector3 completes without tweening.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TutorialScripts.NewCutScene.Tween
{
    public class TweenAct : BaseAct
    {
        /// <summary>
        /// Alpha tweens added to the target's sprites, kept so they can all be destroyed when the
        /// wait ends.
        /// </summary>
        List<TweenAlpha> alphaTweens = new List<TweenAlpha>();
        public override void Execute(BaseParameters parameters)
        {
            base.Execute(parameters);

            if (parameters.Target == null)
            {
                Complete();
                return;
            }
            checkParalelComplete();

            switch (((TweenParameters)this.parameters).TweenTypeName)
            {
                case TweenParameters.TweenType.Alpha:
                    if (((TweenParameters)this.parameters).ToValue != float.NaN)
                    {
                        StartCoroutine(TweenAlphaTarget());
                    }
                    break;

                case TweenParameters.TweenType.Position:
                    // A zero ToVector3 skips the tween and completes the step at once; the Scale
                    // case below behaves the same way.
                    if (((TweenParameters)this.parameters).ToVector3 != Vector3.zero)
                    {
                        StartCoroutine(TweenPositionTarget());
                    }
                    else
                    {
                        checkSequenceComplete();
                    }
                    break;

                case TweenParameters.TweenType.Scale:
                    if (((TweenParameters)this.parameters).ToVector3 != Vector3.zero)
                    {
                        StartCoroutine(TweenScaleTarget());
                    }
                    else
                    {
                        checkSequenceComplete();
                    }
                    break;

                case TweenParameters.TweenType.NaN:
                    Complete();
                    break;
                default:
                    // Reached only by a value outside the enum's four members, such as an integer
                    // cast to TweenType.
                    throw new System.Exception("Unknown twin type");
            }
        }

        public override void OnDestroyEvent()
        {
          
        }

        IEnumerator TweenAlphaTarget()
        {
            // The true argument includes inactive children in the search.
            SpriteRenderer[] childrenSprite = parameters.Target.GetComponentsInChildren<SpriteRenderer>(true);

            foreach (SpriteRenderer child in childrenSprite)
            {
                TweenAlpha alpha = child.gameObject.AddComponent<TweenAlpha>();
                alpha.ignoreTimeScale = false;
                // Every child starts from the alpha of the first SpriteRenderer found under the
                // target, not from its own. For example, if that renderer is at 1 and a child is
                // at 0.5, the child jumps to 1 first.
                alpha.from = parameters.Target.GetComponentInChildren<SpriteRenderer>(true).color.a;
                alpha.to = ((TweenParameters)this.parameters).ToValue;
                alpha.duration = ((TweenParameters)this.parameters).Time;
                alpha.ResetToBeginning();
                alpha.PlayForward();
                
                // Components on inactive objects do not update, so the tween would not run there.
                // Their color is instead set straight to the end alpha, with white RGB.
                if (!child.gameObject.activeInHierarchy)
                {
                    child.color = new Color(1,1,1, alpha.to);
                }
                
                alphaTweens.Add(alpha);
            }

            yield return new WaitForSeconds(((TweenParameters)this.parameters).Time);
           
            foreach (TweenAlpha alpha in alphaTweens)
            {
                // A child destroyed during the wait makes its tween compare equal to null, so it
                // is skipped.
                if (alpha != null)
                {
                   Destroy(alpha);
                }
            }
            
            checkSequenceComplete();
        }

        IEnumerator TweenPositionTarget()
        {
            TweenPosition alpha = parameters.Target.AddComponent<TweenPosition>();
            alpha.ignoreTimeScale = false;
            // Starts from the current local position, so ToVector3 is a target local position, not
            // an offset.
            alpha.from = ((TweenParameters)this.parameters).Target.transform.localPosition;
            alpha.to = ((TweenParameters)this.parameters).ToVector3;
            alpha.duration = ((TweenParameters)this.parameters).Time;
            alpha.ResetToBeginning();
            alpha.PlayForward();
           
            yield return new WaitForSeconds(((TweenParameters)this.parameters).Time);
            if (alpha != null)
            {
                Destroy(alpha);
            }
            checkSequenceComplete();
        }

        IEnumerator TweenScaleTarget()
        {
            TweenScale alpha = parameters.Target.AddComponent<TweenScale>();
            alpha.ignoreTimeScale = false;
            // Only the end scale is set here; the start is whatever the newly added component
            // holds.
            alpha.to = ((TweenParameters)this.parameters).ToVector3;
            alpha.duration = ((TweenParameters)this.parameters).Time;
            alpha.ResetToBeginning();
            alpha.PlayForward();

            yield return new WaitForSeconds(((TweenParameters)this.parameters).Time);
            if (alpha != null)
            {
                Destroy(alpha);
            }
            checkSequenceComplete();
        }
    }
}
