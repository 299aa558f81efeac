/*
 * Parameter type for the follow act; it adds no fields to the base parameters.
 */
using System;
using UnityEngine;

namespace TutorialScripts.NewCutScene.Follow
{
    [Serializable]
    public class FollowParameters : BaseParameters
    {

    }
}
