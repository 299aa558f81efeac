/*
 * Settings for the hand hint: the slide's start and end points, a duration, and which window
 * variant HandAct uses. ItemOrderInGrid is a property rather than a field, so Unity's serializer
 * does not store it.
 */
using System;
using TutorialScripts.NewCutScene.UIHighlight;
using UnityEngine;

namespace TutorialScripts.NewCutScene.Hand
{
    [Serializable]
    public class HandParameters : BaseParameters
    {
        public int ItemOrderInGrid { get; set; }

        public Vector3 FromPosition = Vector3.zero;
        public Vector3 ToPosition = Vector3.zero;
        public float Time = 1.5f;
        public UIHighlightParameters.WindowType WindowTypeName;
    }
}
