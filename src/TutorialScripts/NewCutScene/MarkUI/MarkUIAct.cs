/*
 * Points at an NGUI widget by adding an arrow prefab as a child of the target's first UISprite.
 * The arrow is offset, scaled and rotated from MarkUIParameters and given a looping vertical
 * punch. Completion is signalled after MarkUIParameters.Time in both branches. OnDestroyEvent,
 * also called on disable, stops and destroys the arrow, and returns early when none was created.
 */
using System.Collections;
using UnityEngine;

namespace TutorialScripts.NewCutScene.MarkUI
{
    public class MarkUIAct : BaseAct
    {
        GameObject instantiateArrow;

        public override void Execute(BaseParameters parameters)
        {
            base.Execute(parameters);

            if (parameters.Target == null)
            {
                this.Complete();
                return;
            }

            checkParalelComplete();

            UISprite mSprite = parameters.Target.GetComponentInChildren<UISprite>();

            // With no UISprite on the target, no arrow is shown, but this step still signals
            // sequence completion.
            if (mSprite != null)
            {
                instantiateArrow = NGUITools.AddChild(mSprite.transform.gameObject, TutorialResources.instance.uiArrow);
                // Position is relative to the sprite because the arrow is its child; z is fixed at
                // 0.
                instantiateArrow.transform.localPosition = new Vector3((parameters as MarkUIParameters).Position.x,
                                                                         (parameters as MarkUIParameters).Position.y, 0);
                // Scale sets only x and y; the two-argument Vector3 leaves z at 0.
                instantiateArrow.transform.localScale = new Vector3((parameters as MarkUIParameters).Scale, (parameters as MarkUIParameters).Scale);
                // eulerAngles sets world rotation, so Rotation degrees about z do not add to the
                // sprite's own rotation.
                instantiateArrow.transform.eulerAngles = new Vector3(0, 0, (parameters as MarkUIParameters).Rotation);

                PunchPosition();
            }
            else
            {
                this.StartCoroutine(onPunchComplete());
            }
        }

        void PunchPosition()
        {
            Hashtable hash = new Hashtable();
            // A smaller punch of 0.3 on y than MarkAct's 1, repeating every 1.7 s.
            var y = 0.3f;
            hash.Add("y", y);
            hash.Add("looptype", iTween.LoopType.loop);
            hash.Add("time", 1.7f);
            hash.Add("oncomplete", "onPunchComplete");
            hash.Add("oncompletetarget", this.gameObject);
            iTween.PunchPosition(instantiateArrow, hash);

            this.StartCoroutine(onPunchComplete());
        }

        private IEnumerator onPunchComplete()
        {
            yield return new WaitForSeconds(((MarkUIParameters)parameters).Time);
            checkSequenceComplete();
        }

        public override void OnDisable()
        {
            base.OnDisable();
            OnDestroyEvent();
        }

        public override void OnDestroyEvent()
        {
            if (instantiateArrow == null)
                return;
            
            iTween.Stop(instantiateArrow);
            GameObject.Destroy(instantiateArrow);
        }
    }
}
