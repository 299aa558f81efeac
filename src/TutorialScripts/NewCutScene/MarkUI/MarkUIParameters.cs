/*
 * Arrow placement for MarkUIAct: a local offset, z rotation in degrees, a uniform x/y scale, and
 * the seconds before completion.
 */
using System;
using UnityEngine;

namespace TutorialScripts.NewCutScene.MarkUI
{
    [Serializable]
    public class MarkUIParameters : BaseParameters
    {
        public Vector2 Position = new Vector2();
        public float Rotation = 0.0f;
        public float Scale = 1.0f;

        public float Time = 2.5f;
    }
}
