/*
 * Serialized settings for a speech step: display time in seconds, locale key of the text, box
 * offset from the target, and whether skipping is allowed.
 */
using UnityEngine;

namespace TutorialScripts.NewCutScene.Say
{
    [System.Serializable]
    public class SayParameters : BaseParameters
    {
        [Tooltip("Задержка до выполения")]
        public float Time = 3f;
        public string Locale = string.Empty;
        public Vector3 PivotOffset = new Vector3();
        [Tooltip("Вкл/Выкл кнопку \"Skip\"")]
        public bool skipEnabled = true;
    }
}
