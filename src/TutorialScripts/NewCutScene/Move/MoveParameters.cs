/*
 * Target cell for MoveAct; only x and y are used, and the default is (-1, -1).
 */
using System;
using UnityEngine;

namespace TutorialScripts.NewCutScene.Move
{
    [Serializable]
    public class MoveParameters : BaseParameters
    {
        public Vector3 Destination = new Vector3(-1, -1);
    }
}
