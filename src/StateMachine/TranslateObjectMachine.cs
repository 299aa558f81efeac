/*
 * Singleton that tracks how an object is being moved: Default, Translate, FromShop or Disabled.
 * SetState(Default) rebuilds the callback map and must come first. Translate and FromShop are then
 * set from any state, and Disabled goes through Reset, which suppresses callbacks.
 */
using UnityEngine;

namespace StateMachine
{
    public class TranslateObjectMachine : AStateMachine<TranslateState>
    {
        private static readonly TranslateObjectMachine instance;

        static TranslateObjectMachine()
        {
            instance = new TranslateObjectMachine();
        }

        TranslateObjectMachine()
        {
        }

        public static TranslateObjectMachine Instance
        {
            get
            {
                return instance;
            }
        }

        protected override void Init()
        {
            base.Init();
            CurState = TranslateState.Disabled;
        }

        void FromShop()
        {
            CurState = TranslateState.FromShop;
        }

        void Translate()
        {
            CurState = TranslateState.Translate;
        }

        void Default()
        {
            // Recreates the callback map, dropping earlier callbacks; Translate and FromShop need
            // the map to exist.
            Init();
            CurState = TranslateState.Default;
        }

        public override void SetState(TranslateState value)
        {
            switch (value)
            {
                case TranslateState.Default:
                    Default();
                    break;
                case TranslateState.Translate:
                    Translate();
                    break;
                case TranslateState.FromShop:
                    FromShop();
                    break;
                case TranslateState.Disabled:
                    // Disabled is reached through Reset, which also discards callbacks.
                    Reset();
                    break;
            }
        }

        protected override bool CheckDefault()
        {
            // Only Disabled skips callback dispatch.
            return CurState == TranslateState.Disabled;
        }

        public override void Reset()
        {
            base.Reset();
            CurState = TranslateState.Disabled;
        }
    }
}
