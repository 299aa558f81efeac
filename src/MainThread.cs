using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs callbacks that web request threads hand over on the frame loop: Call queues them, Update
/// runs them in the order they came.
/// </summary>
public class MainThread : MonoBehaviour
{
    public delegate void Function(object obj);

    private struct Job
    {
        public Function Callback;
        public object Argument;
    }

    private static readonly Queue<Job> jobs = new Queue<Job>();
    private static readonly object jobsLock = new object();
    private static MainThread _instance;

    /// <summary>
    /// Keeps the object through scene loads, so callbacks queued before a load still run after it.
    /// </summary>
    public void Init()
    {
        _instance = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Safe from any thread.
    /// </summary>
    public static void Call(Function callback, object obj)
    {
        if (callback == null)
            return;

        lock (jobsLock)
        {
            jobs.Enqueue(new Job { Callback = callback, Argument = obj });
        }
    }

    private void Update()
    {
        if (_instance != this)
            return;

        while (true)
        {
            Job job;
            lock (jobsLock)
            {
                if (jobs.Count == 0)
                    break;
                job = jobs.Dequeue();
            }

            // A failing callback is logged and the rest of the queue still runs.
            try
            {
                job.Callback(job.Argument);
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
