/*
 * Base for enum-keyed state machines: assigning CurState stores the value and then runs the
 * callback registered for that state, unless the subclass's CheckDefault reports its idle state.
 * Init must create the callback map before callbacks are registered or a non-idle state is set,
 * and Reset drops that map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using StateMachine;

public abstract class AStateMachine<T> : IStateMachine<T> where T : IConvertible
{
    protected T _state;
    protected Dictionary<T, StateCallback> _callbacks;

    protected AStateMachine()
    {
    }

    /// <summary>
    /// Registering again for the same state replaces the earlier callback rather than adding a
    /// second one.
    /// </summary>
    public void InitCallbackForState(T state, StateCallback callback)
    {
        if (_callbacks.ContainsKey(state))
        {
            _callbacks.Remove(state);
        }
        _callbacks.Add(state, callback);
    }


    public T CurState
    {
        get
        {
            return _state;
        }
        set
        {
            _state = value;
            EventHandler();
        }
    }

    protected virtual void Init()
    {
        _callbacks = new Dictionary<T, StateCallback>();
    }

    private void SetNewLocalState(T value)
    {
        CurState = value;
    }

    public virtual void SetState(T state)
    {
    }

    public virtual void Reset()
    {
        _callbacks = null;
    }

    private void OnAction(T state)
    {
        StateCallback callback = _callbacks[state];
        if (callback == null)
        {
            return;
        }
        callback();
    }

    protected virtual bool CheckDefault()
    {
        return false;
    }

    private void EventHandler()
    {
        // A subclass returns true here for its idle state, so the handler never reads the callback
        // map that Reset has just set to null.
        if (CheckDefault())
        {
            return;
        }

        // Dictionary keys are unique, so at most one callback runs per assignment.
        foreach (T state in _callbacks.Keys.Where(x=> CurState.Equals(x)))
        {
            OnAction(state);
        }
    }
}
