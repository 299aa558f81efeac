using System.Linq;
using UnityEngine;

/// <summary>
/// The game's one-second tick. Timers of units and windows subscribe to OnTick, which fires once
/// per second of game time while this component is in the scene.
/// </summary>
public class Timer : MonoBehaviour
{
    public delegate void timerDelegate();

    public static event timerDelegate OnTick;

    private float nextTickTime;

    private void Start()
    {
        nextTickTime = Time.time + 1f;
    }

    private void Update()
    {
        if (Time.time < nextTickTime)
            return;

        // One tick per frame at most; after a long frame the count restarts from now instead of
        // firing the missed seconds in a burst.
        nextTickTime += 1f;
        if (nextTickTime <= Time.time)
            nextTickTime = Time.time + 1f;

        if (OnTick != null)
            OnTick();
    }

    public static bool IsEventHandlerRegistered(timerDelegate handler)
    {
        return OnTick != null && OnTick.GetInvocationList().Contains(handler);
    }

    /// <summary>
    /// Drops every subscriber, so objects of the scene being left can be collected.
    /// </summary>
    public static void Reset()
    {
        OnTick = null;
    }
}
