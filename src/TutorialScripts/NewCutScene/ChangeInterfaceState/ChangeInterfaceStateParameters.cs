/*
 * Step data for ChangeInterfaceStateAct: the interface state to switch to.
 */
using GameDataModel;
using UnityEngine;

namespace TutorialScripts.NewCutScene.ChangeInterfaceState
{
    [System.Serializable]
    public class ChangeInterfaceStateParameters : BaseParameters
    {
        public InterfaceState State;
    }
}
