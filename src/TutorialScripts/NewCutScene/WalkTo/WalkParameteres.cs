/*
 * Holds the destination tile for the walk step, passed to HeroWalkTo.
 */
using UnityEngine;

namespace TutorialScripts.NewCutScene.WalkTo
{
    [System.Serializable]
    public class WalkParameteres : BaseParameters
    {
        [Tooltip("Направление движения")]
        public Vector2 MoveToTile = Vector2.zero;
    }
}
