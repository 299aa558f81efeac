using System;

namespace StateMachine
{
    /// <summary>
    /// A machine over the states of T: a callback per state runs when the machine enters it.
    /// </summary>
    public interface IStateMachine<T> where T : IConvertible
    {
        T CurState { get; set; }

        void InitCallbackForState(T state, StateCallback callback);

        void SetState(T state);

        void Reset();
    }
}
