/*
 * Holds the fade length in seconds, which FadeAct reads; the default is 2.5.
 */
using System;
using UnityEngine;

namespace TutorialScripts.NewCutScene.Fade
{
    [Serializable]
    public class FadeParameteres : BaseParameters
    {
        public float Time = 2.5f;
    }
}
