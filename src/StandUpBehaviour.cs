/*
 * On entering its animator state, fires the subscribed callbacks and clears them, so each
 * subscription is one-shot.
 */
using System;
using UnityEngine;

public class StandUpBehaviour : StateMachineBehaviour
{
    public Action OnEmptyStateEnter = () => { };
    
    public override void OnStateEnter(Animator       animator, AnimatorStateInfo stateInfo,
                                      int            layerIndex)
    {
        OnEmptyStateEnter();
        OnEmptyStateEnter = () => {};
    }
}
