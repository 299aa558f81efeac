/*
 * Scripted runs that drive the two state-machine singletons and log each step. Start runs the
 * translate sequence. The Facebook sequence checks that FBComplete fires whether friends or
 * profile data finishes first.
 */
using UnityEngine;

public class StateMachineUnitTest : MonoBehaviour {

	void Start () {
        StartTranslateState();
    }

    void InitFB()
    {
        Debug.Log("Init");
        StateMachine.FacebookStateMachine.Instance.SetState(StateMachine.FacebookState.Init);

        Debug.Log("InitCallbackForState");
        // Registered after SetState(Init), because Init rebuilds the callback map and would
        // discard an earlier registration.
        StateMachine.FacebookStateMachine.Instance.InitCallbackForState(StateMachine.FacebookState.FBComplete, FBComplete);

        Debug.Log("FBFriendsComplete");
        StateMachine.FacebookStateMachine.Instance.SetState(StateMachine.FacebookState.FBFriendsComplete);

        Debug.Log("FBMeComplete");
        // Friends then profile: this step reaches FBComplete and logs through the callback.
        StateMachine.FacebookStateMachine.Instance.SetState(StateMachine.FacebookState.FBMeComplete);

        Debug.Log("Reset");
        StateMachine.FacebookStateMachine.Instance.Reset();

        // After Reset the same flow runs again from scratch with the completion order swapped.
        Inverted();
    }

    void Inverted()
    {
        Debug.Log("Init");
        StateMachine.FacebookStateMachine.Instance.SetState(StateMachine.FacebookState.Init);

        Debug.Log("InitCallbackForState");
        StateMachine.FacebookStateMachine.Instance.InitCallbackForState(StateMachine.FacebookState.FBComplete, FBComplete);

        Debug.Log("FBMeComplete");
        StateMachine.FacebookStateMachine.Instance.SetState(StateMachine.FacebookState.FBMeComplete);

        Debug.Log("FBFriendsComplete");
        // Profile then friends: this step reaches FBComplete, showing the order does not matter.
        StateMachine.FacebookStateMachine.Instance.SetState(StateMachine.FacebookState.FBFriendsComplete);
    }

    void FBComplete()
    { 
        Debug.Log("FBComplete");
    }

    void StartTranslateState()
    {
        // Logs the state before any SetState call, then after each transition.
        Debug.Log("TranslateStateDefault:" + StateMachine.TranslateObjectMachine.Instance.CurState);
        StateMachine.TranslateObjectMachine.Instance.SetState(StateMachine.TranslateState.Default);
        Debug.Log("TranslateStateTranslate:" + StateMachine.TranslateObjectMachine.Instance.CurState);
        StateMachine.TranslateObjectMachine.Instance.SetState(StateMachine.TranslateState.Translate);
        Debug.Log("TranslateStateDefault:" + StateMachine.TranslateObjectMachine.Instance.CurState);
        StateMachine.TranslateObjectMachine.Instance.SetState(StateMachine.TranslateState.Default);
        Debug.Log("TranslateState:" + StateMachine.TranslateObjectMachine.Instance.CurState);
    }

}
