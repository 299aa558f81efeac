/*
 * Cutscene step that makes its target walk to a tile and completes once the walk stops. The target
 * must have a Walk component, or Execute throws. Any current walk is stopped before the new one
 * starts. A coroutine then polls IsWalked each frame until it reads false.
 */
using System.Collections;

namespace TutorialScripts.NewCutScene.WalkTo
{
    public class WalkAct : BaseAct
    {
        Walk targetsWalk;

        public override void Execute(BaseParameters parameters)
        {
            // Assigns parameters directly instead of calling base.Execute.
            this.parameters = parameters;

            if (parameters.Target == null)
            {
                Complete();
                return;
            }
            checkParalelComplete();

            if (parameters.Target.GetComponent<Walk>() == null)
            {
                throw new System.Exception("Данный объект не умеет ходить");
            }
            targetsWalk = parameters.Target.GetComponent<Walk>();

            targetsWalk.StopWalk();
            targetsWalk.HeroWalkTo(((WalkParameteres)this.parameters).MoveToTile);

            StartCoroutine(CheckWalkComplete());
        }

        public override void OnDestroyEvent()
        {
           
        }

        IEnumerator CheckWalkComplete()
        {
            // Checked once per frame; the step completes on the first frame where IsWalked reads
            // false.
            while (targetsWalk.IsWalked)
            {
                yield return null;
            }
            checkSequenceComplete();
        }
    }
}
