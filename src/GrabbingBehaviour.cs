/*
 * Invokes the subscribed callback on animator state entry, then resets it to empty so each
 * subscription fires once.
 */
using System;
using UnityEngine;

public class GrabbingBehaviour : StateMachineBehaviour
{
    public Action OnGrabbingBegin = () => { };

    public override void OnStateEnter(Animator       animator, AnimatorStateInfo stateInfo,
                                      int            layerIndex)
    {
        OnGrabbingBegin();
        OnGrabbingBegin = () => {};
    }
}
