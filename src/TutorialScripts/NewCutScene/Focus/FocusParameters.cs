/*
 * Holds the focus duration in seconds and an optional fixed point; a zero Position means the
 * target's position is used.
 */
using System;
using UnityEngine;

namespace TutorialScripts.NewCutScene.Focus
{
    [Serializable]
    public class FocusParameters : BaseParameters
    {
        public float Time = 2.5f;
        public Vector3 Position = Vector3.zero;
    }
}
