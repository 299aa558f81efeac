/*
 * Singleton that tracks Facebook sign-in, where the friends and profile requests may finish in
 * either order. After SetState(Init), the first completion moves to its own state and the second
 * moves to FBComplete, firing any callback for that state. Disabled is the idle state, in which
 * callbacks are suppressed.
 */
using UnityEngine;

namespace StateMachine
{
    public class FacebookStateMachine : AStateMachine<FacebookState>
    {
        static readonly FacebookStateMachine instance;

        static FacebookStateMachine()
        {
            instance = new FacebookStateMachine();
        }

        FacebookStateMachine()
        {
        }

        public static FacebookStateMachine Instance
        {
            get
            {
                return instance;
            }
        }

        protected override void Init()
        {
            // The base class recreates the callback map, which drops every registered callback;
            // Disabled is then set so no callback fires.
            base.Init();
            CurState = FacebookState.Disabled;
        }

        private void FbFriendsComplete()
        {
            // Any state other than Init or FBMeComplete ignores this completion, so a duplicate
            // report changes nothing.
            switch (_state)
            {
                case FacebookState.Init:
                    CurState = FacebookState.FBFriendsComplete;
                    break;
                case FacebookState.FBMeComplete:
                    CurState = FacebookState.FBComplete;
                    break;
            }
        }

        private void FbMeComplete()
        {
            switch (CurState)
            {
                case FacebookState.Init:
                    CurState = FacebookState.FBMeComplete;
                    break;
                case FacebookState.FBFriendsComplete:
                    CurState = FacebookState.FBComplete;
                    break;
            }
        }

        private void InitComplete()
        {
            // Clears earlier callbacks, so callbacks must be registered after SetState(Init).
            Init();
            CurState = FacebookState.Init;
        }

        /// <summary>
        /// FBComplete and Disabled are not handled here and leave the state unchanged.
        /// </summary>
        public override void SetState(FacebookState value)
        {
            switch (value)
            {
                case FacebookState.Init:
                    InitComplete();
                    break;
                case FacebookState.FBFriendsComplete:
                    FbFriendsComplete();
                    break;
                case FacebookState.FBMeComplete:
                    FbMeComplete();
                    break;
            }
        }

        protected override bool CheckDefault()
        {
            return CurState == FacebookState.Disabled;
        }

        public override void Reset()
        {
            base.Reset();
            // Disabled makes CheckDefault true, so setting it does not read the map that
            // base.Reset has just nulled.
            CurState = FacebookState.Disabled;
        }
    }
}
