namespace StateMachine
{
    /// <summary>
    /// Runs when a state machine enters the state it was registered for.
    /// </summary>
    public delegate void StateCallback();
}
