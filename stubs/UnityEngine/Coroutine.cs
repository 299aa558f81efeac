// Stand-in for the engine's coroutines: Coroutine, the yield instructions, AsyncOperation; run by EngineLoop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal bool done;
        internal Coroutine parent;             // a coroutine waiting for this one
        internal Func<bool> ready;             // when the current wait is over
        internal Coroutines.Phase phase;
        internal int resumedPass;

        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>
    /// In this stub a WaitForEndOfFrame wait resumes right after the LateUpdate pass of the same
    /// frame, with no rendering in between, unlike Unity, which resumes it only once the frame has
    /// been rendered.
    /// </summary>
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public virtual void Reset() { }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private float until = -1f;

        public float waitTime { get; set; }

        public WaitForSecondsRealtime(float time) { waitTime = time; }

        public override bool keepWaiting
        {
            get
            {
                if (until < 0f) until = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < until) return true;
                until = -1f;
                return false;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }

        public override bool keepWaiting => !predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }

        public override bool keepWaiting => predicate();
    }

    /// <summary>
    /// This stub has no completed event, unlike Unity's AsyncOperation, so a caller can only poll
    /// isDone or yield the operation from a coroutine.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
    }

    /// <summary>Runs the coroutines of all MonoBehaviours (stand-in internals).</summary>
    internal static class Coroutines
    {
        internal enum Phase { Normal, Fixed, EndOfFrame }

        private static readonly List<Coroutine> running = new List<Coroutine>();
        private static int pass;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (owner.destroyed || owner.destroyPending || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            running.Add(c);
            Advance(c);
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            foreach (var c in running)
                if (c.owner == (object)owner && which(c)) c.done = true;
            running.RemoveAll(c => c.done);
        }

        internal static void Clear() => running.Clear();

        private static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                object current;
                try
                {
                    if (!c.routine.MoveNext())
                    {
                        Finish(c);
                        return;
                    }
                    current = c.routine.Current;
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(c);
                    return;
                }
                if (c.done) return;   // stopped from inside its own step
                if (!Wait(c, current)) return;
            }
        }

        /// <summary>Sets what the coroutine waits for; returns true if it may go on at once.</summary>
        private static bool Wait(Coroutine c, object y)
        {
            int frame = Time.frameCount;
            c.phase = Phase.Normal;
            switch (y)
            {
                case WaitForSeconds w:
                    float due = Time.time + w.seconds;
                    c.ready = () => Time.frameCount > frame && Time.time + 1e-4f >= due;
                    return false;
                case WaitForEndOfFrame:
                    c.phase = Phase.EndOfFrame;
                    c.ready = () => true;
                    return false;
                case WaitForFixedUpdate:
                    // In this stub a coroutine yielding WaitForFixedUpdate always resumes in the
                    // fixed phase of the next frame, because each frame has exactly one fixed
                    // pass; Unity resumes it after the next fixed step, which can fall in the same
                    // frame when several steps run per frame.
                    c.phase = Phase.Fixed;
                    c.ready = () => Time.frameCount > frame;
                    return false;
                case Coroutine child:
                    return WaitFor(c, child);
                case IEnumerator nested:
                    var started = new Coroutine { owner = c.owner, routine = nested };
                    running.Add(started);
                    Advance(started);
                    return WaitFor(c, started);
                case AsyncOperation op:
                    if (op.isDone) return true;
                    c.ready = () => op.isDone;
                    return false;
                default:
                    c.ready = () => Time.frameCount > frame;
                    return false;
            }
        }

        private static bool WaitFor(Coroutine c, Coroutine child)
        {
            if (child.done) return true;
            child.parent = c;
            c.ready = () => child.done;
            return false;
        }

        private static void Finish(Coroutine c)
        {
            c.done = true;
            running.Remove(c);
            var p = c.parent;
            if (p != null && !p.done && !p.owner.destroyed)
            {
                p.resumedPass = pass;
                Advance(p);
            }
        }

        internal static void Resume(Phase phase)
        {
            pass++;
            foreach (var c in running.ToArray())
            {
                if (c.done || c.phase != phase || c.resumedPass == pass) continue;
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)
                {
                    c.done = true;
                    continue;
                }
                bool go;
                try { go = c.ready == null || c.ready(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.done = true;
                    continue;
                }
                if (!go) continue;
                c.resumedPass = pass;
                Advance(c);
            }
            running.RemoveAll(c => c.done);
        }
    }
}
