/*
 * Moves a target that has a Replace component to MoveParameters.Destination on its own island,
 * then signals sequence completion straight away. A target without Replace is left as it is but
 * still completes.
 */
using TutorialScripts.NewCutScene.Move;
using UnityEngine;

namespace TutorialScripts.NewCutScene.Mark
{
    public class MoveAct : BaseAct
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

            Replace rplc = parameters.Target.GetComponentInChildren<Replace>();

            if (rplc != null)
            {
                // Casting to Vector2 drops Destination's z.
                rplc.SetToPosition((Vector2)((MoveParameters)parameters).Destination, rplc.unitIsland);
            }

            checkSequenceComplete();

        }

        public override void OnDestroyEvent()
        {
        }
    }
}
