/*
 * Placement settings for InstantiateAct: position, rotation and sorting order for named objects.
 * The unit route reads only Position.x, Position.y and Rotation.x.
 */
using System;
using UnityEngine;

namespace TutorialScripts.NewCutScene.Instantiate
{
    [Serializable]
    public class InstantiateParameters : BaseParameters
    {
        public Vector3 Position = Vector3.zero;
        public Quaternion Rotation = Quaternion.Euler(0, 0, 0);
        public string InstanceName = string.Empty;
        public int SortingOrder = 1;
    }
}
