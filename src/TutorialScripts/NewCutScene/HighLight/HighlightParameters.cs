/*
 * Holds the highlight duration in seconds before HighlightAct reports completion; the default is
 * 2.5.
 */
using System;
using UnityEngine;

namespace TutorialScripts.NewCutScene.HighLight
{
    [Serializable]
    public class HighlightParameters : BaseParameters
    {
        public float Time = 2.5f;
    }
}
