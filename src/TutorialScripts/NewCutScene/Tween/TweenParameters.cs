/*
 * Serialized settings for a tween step: which property to animate, the end vector for Position or
 * Scale, the end alpha for Alpha, and the duration in seconds. TweenAct also waits that duration
 * before finishing.
 */
using UnityEngine;

namespace TutorialScripts.NewCutScene.Tween
{
    [System.Serializable]
    public class TweenParameters: BaseParameters
    {
        [Header("Типы материалов:")]
        [Tooltip("NaN - пустышка, \nAlpha - Прозрачность, \nScale - Увеличение/Уменьшение, \nPosition - Движ")]
        public TweenType TweenTypeName;

        [Header("Направление движения для объекта.")]
        [Tooltip("Использование Scale и Position")]
        public Vector3 ToVector3;

        [Header("Вторая прозрачность объекта.")]
        [Tooltip("0 - Полностью прозрачный\nИспользование Alpha")]
        public float ToValue;

        [Header("Задержка после запуска.")]
        public float Time = 2.5f;

        /// <summary>
        /// NaN is an ordinary member, unrelated to float.NaN, and marks a step that does nothing.
        /// </summary>
        public enum TweenType { NaN, Alpha, Position, Scale }
    }
}
