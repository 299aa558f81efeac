// Stand-in for the iTween animation kit: tweens (move, scale, rotate, punch, shake, value) run as a component on their object in the frame loop and report by SendMessage.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        easeInQuad, easeOutQuad, easeInCubic, easeOutCubic, easeInQuart, easeOutSine, easeOutExpo,
        linear, easeInOutBounce, easeInOutBack, easeOutElastic, easeInOutElastic,
    }

    public enum LoopType { none, loop, pingPong }

    private enum Kind { MoveTo, ScaleTo, ScaleFrom, RotateBy, PunchPosition, PunchScale, PunchRotation, ShakePosition, ValueTo }

    private Kind kind;
    private Hashtable args;
    private float time = 1f;
    private float delayLeft;
    private EaseType easeType = EaseType.easeOutExpo;
    private LoopType loopType = LoopType.none;
    private bool isLocal;
    private bool started;
    private bool reverse;
    private float elapsed;
    private Vector3 start, end;
    private Quaternion startRotation;
    private Vector3[] path;
    private float[] pathLengths;
    private object value;
    private readonly System.Random random = new System.Random();

    /// <summary>Builds the argument table from name, value pairs.</summary>
    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable(args.Length / 2);
        if (args.Length % 2 != 0)
        {
            Debug.LogError("Tween Error: Hash requires an even number of arguments!");
            return null;
        }
        for (int i = 0; i < args.Length - 1; i += 2) table.Add(args[i], args[i + 1]);
        return table;
    }

    public static void MoveTo(GameObject target, Vector3 position, float time) => MoveTo(target, Hash("position", position, "time", time));

    public static void MoveTo(GameObject target, Hashtable args) => Launch(target, Kind.MoveTo, args);

    public static void ScaleTo(GameObject target, Vector3 scale, float time) => ScaleTo(target, Hash("scale", scale, "time", time));

    public static void ScaleTo(GameObject target, Hashtable args) => Launch(target, Kind.ScaleTo, args);

    /// <summary>Sets the given scale at once and tweens back to the scale the object had.</summary>
    public static void ScaleFrom(GameObject target, Hashtable args) => Launch(target, Kind.ScaleFrom, args);

    /// <summary>Turns by the given amounts, in whole turns per axis.</summary>
    public static void RotateBy(GameObject target, Hashtable args) => Launch(target, Kind.RotateBy, args);

    public static void PunchPosition(GameObject target, Hashtable args) => Launch(target, Kind.PunchPosition, args);

    public static void PunchScale(GameObject target, Vector3 amount, float time) => PunchScale(target, Hash("amount", amount, "time", time));

    public static void PunchScale(GameObject target, Hashtable args) => Launch(target, Kind.PunchScale, args);

    public static void PunchRotation(GameObject target, Hashtable args) => Launch(target, Kind.PunchRotation, args);

    public static void ShakePosition(GameObject target, Hashtable args) => Launch(target, Kind.ShakePosition, args);

    /// <summary>Tweens a number from 'from' to 'to' and hands each value to onupdate.</summary>
    public static void ValueTo(GameObject target, Hashtable args) => Launch(target, Kind.ValueTo, args);

    /// <summary>Ends every tween on the object where it is.</summary>
    public static void Stop(GameObject target)
    {
        if (target == null) return;
        foreach (iTween t in target.GetComponents<iTween>()) t.Dispose();
    }

    private static void Launch(GameObject target, Kind kind, Hashtable args)
    {
        if (target == null || args == null) return;
        // A new tween of a kind replaces the one of that kind already running on the object.
        foreach (iTween old in target.GetComponents<iTween>())
            if (old.kind == kind && !old.disposed) old.Dispose();
        iTween t = target.AddComponent<iTween>();
        t.Setup(kind, args);
    }

    private bool disposed;

    private void Dispose()
    {
        disposed = true;
        enabled = false;
        Destroy(this);
    }

    private void Setup(Kind kind, Hashtable args)
    {
        this.kind = kind;
        this.args = new Hashtable();
        foreach (DictionaryEntry e in args) this.args[e.Key.ToString().ToLowerInvariant()] = e.Value;
        if (Has("time")) time = Float("time");
        if (Has("delay")) delayLeft = Float("delay");
        if (Has("easetype"))
        {
            object ease = Arg("easetype");
            if (ease is EaseType et) easeType = et;
            else if (Enum.TryParse(ease.ToString(), out EaseType parsed)) easeType = parsed;
        }
        if (Has("looptype"))
        {
            object loop = Arg("looptype");
            if (loop is LoopType lt) loopType = lt;
            else Enum.TryParse(loop.ToString(), out loopType);
        }
        isLocal = Has("islocal") && Convert.ToBoolean(Arg("islocal"));
        if (Has("space")) isLocal = Arg("space") is Space s && s == Space.Self;
        else if (!Has("islocal") && (kind == Kind.PunchPosition || kind == Kind.PunchRotation || kind == Kind.RotateBy)) isLocal = true;
        if (kind == Kind.ScaleFrom)
        {
            end = transform.localScale;
            start = Target(transform.localScale, "scale");
            transform.localScale = start;
        }
    }

    private bool Has(string key) => args.ContainsKey(key) && args[key] != null;

    private object Arg(string key) => args.ContainsKey(key) ? args[key] : null;

    private float Float(string key) => Convert.ToSingle(Arg(key));

    /// <summary>The vector under key (a Vector3, or a Transform's position or scale), else current with x, y, z replaced where given.</summary>
    private Vector3 Target(Vector3 current, string key)
    {
        if (Has(key))
        {
            object v = Arg(key);
            if (v is Vector3 vec) return vec;
            if (v is Transform tr) return key == "scale" ? tr.localScale : (isLocal ? tr.localPosition : tr.position);
        }
        if (Has("x")) current.x = Float("x");
        if (Has("y")) current.y = Float("y");
        if (Has("z")) current.z = Float("z");
        return current;
    }

    private Vector3 Amount()
    {
        if (Has("amount")) return (Vector3)Arg("amount");
        return Target(Vector3.zero, "amount");
    }

    private Vector3 Position
    {
        get => isLocal ? transform.localPosition : transform.position;
        set
        {
            if (isLocal) transform.localPosition = value;
            else transform.position = value;
        }
    }

    private void Begin()
    {
        switch (kind)
        {
            // An orienttopath or looktarget argument, which turns the object during iTween's own
            // MoveTo, is ignored here.
            case Kind.MoveTo:
                start = Position;
                if (Has("path")) BuildPath();
                else end = Target(start, "position");
                if (Has("speed"))
                {
                    float distance = path != null ? pathLengths[pathLengths.Length - 1] : (end - start).magnitude;
                    time = distance / Float("speed");
                }
                break;
            case Kind.ScaleTo:
                start = transform.localScale;
                end = Target(start, "scale");
                break;
            case Kind.RotateBy:
                startRotation = isLocal ? transform.localRotation : transform.rotation;
                end = Amount() * 360f;
                break;
            case Kind.PunchPosition:
            case Kind.ShakePosition:
                start = Position;
                end = Amount();
                break;
            case Kind.PunchScale:
                start = transform.localScale;
                end = Amount();
                break;
            case Kind.PunchRotation:
                startRotation = isLocal ? transform.localRotation : transform.rotation;
                end = Amount();
                break;
        }
    }

    private void BuildPath()
    {
        List<Vector3> points = new List<Vector3>();
        bool moveToPath = !Has("movetopath") || Convert.ToBoolean(Arg("movetopath"));
        if (moveToPath) points.Add(start);
        object p = Arg("path");
        if (p is Vector3[] vs) points.AddRange(vs);
        else if (p is Transform[] ts) foreach (Transform t in ts) points.Add(isLocal ? t.localPosition : t.position);
        if (points.Count == 0) points.Add(start);
        path = points.ToArray();
        pathLengths = new float[path.Length];
        for (int i = 1; i < path.Length; i++) pathLengths[i] = pathLengths[i - 1] + (path[i] - path[i - 1]).magnitude;
    }

    /// <summary>
    /// Points are joined by straight segments walked at even speed, unlike iTween, whose path moves
    /// follow a curved spline through the points.
    /// </summary>
    private Vector3 PointOnPath(float t)
    {
        float total = pathLengths[pathLengths.Length - 1];
        if (total <= 0f) return path[path.Length - 1];
        float at = Mathf.Clamp01(t) * total;
        for (int i = 1; i < path.Length; i++)
        {
            if (at > pathLengths[i] && i < path.Length - 1) continue;
            float seg = pathLengths[i] - pathLengths[i - 1];
            float f = seg > 0f ? (at - pathLengths[i - 1]) / seg : 1f;
            return path[i - 1] + (path[i] - path[i - 1]) * f;
        }
        return path[path.Length - 1];
    }

    protected virtual void Update()
    {
        // A copy made by Instantiate has no arguments; it ends at once.
        if (args == null)
        {
            Dispose();
            return;
        }
        // Scaled frame time is used even when ignoretimescale is given, which iTween honours by
        // running on real time instead.
        float dt = Time.deltaTime;
        if (!started)
        {
            if (delayLeft > 0f)
            {
                delayLeft -= dt;
                if (delayLeft > 0f) return;
                dt = -delayLeft;
            }
            started = true;
            // No onstart callback is sent here, unlike iTween, which calls onstart when the tween
            // begins.
            Begin();
        }
        elapsed += dt;
        float t = time > 0f ? Mathf.Clamp01(elapsed / time) : 1f;
        Apply(reverse ? 1f - t : t);
        CallBack("onupdate");
        if (t < 1f) return;
        switch (loopType)
        {
            case LoopType.none:
                Dispose();
                break;
            case LoopType.loop:
                elapsed = 0f;
                break;
            case LoopType.pingPong:
                elapsed = 0f;
                reverse = !reverse;
                break;
        }
        CallBack("oncomplete");
    }

    /// <summary>Sets the object (or the value) for progress t, 0..1.</summary>
    private void Apply(float t)
    {
        float e = Ease(easeType, t);
        // A punch or a shake fades out and ends where it started.
        float punch = t >= 1f ? 0f : MathF.Sin(t * MathF.PI * 6f) * (1f - t);
        switch (kind)
        {
            case Kind.MoveTo:
                Position = path != null ? PointOnPath(e) : start + (end - start) * e;
                break;
            case Kind.ScaleTo:
            case Kind.ScaleFrom:
                transform.localScale = start + (end - start) * e;
                break;
            case Kind.RotateBy:
                SetRotation(startRotation * Quaternion.Euler(end * e));
                break;
            case Kind.PunchPosition:
                Position = start + end * punch;
                break;
            case Kind.PunchScale:
                transform.localScale = start + end * punch;
                break;
            case Kind.PunchRotation:
                SetRotation(isLocal ? startRotation * Quaternion.Euler(end * punch) : Quaternion.Euler(end * punch) * startRotation);
                break;
            case Kind.ShakePosition:
                float fade = 1f - t;
                Position = t >= 1f ? start : start + new Vector3(Shake(end.x), Shake(end.y), Shake(end.z)) * fade;
                break;
            case Kind.ValueTo:
                // Only numbers are handled here: a Vector2, Vector3, Color or Rect under from or
                // to, all of which iTween's ValueTo accepts, makes Convert.ToSingle throw.
                float from = Convert.ToSingle(Arg("from")), to = Convert.ToSingle(Arg("to"));
                float v = from + (to - from) * e;
                value = Arg("from") is int ? Mathf.RoundToInt(v) : (object)v;
                break;
        }
    }

    private float Shake(float amount) => ((float)random.NextDouble() * 2f - 1f) * amount;

    private void SetRotation(Quaternion q)
    {
        if (isLocal) transform.localRotation = q;
        else transform.rotation = q;
    }

    /// <summary>Calls the method named under key on its target (key + "target", else this object) with key + "params" (the value, for ValueTo's onupdate).</summary>
    private void CallBack(string key)
    {
        if (!Has(key)) return;
        GameObject target = Arg(key + "target") as GameObject;
        if (target == null) target = gameObject;
        object param = kind == Kind.ValueTo && key == "onupdate" ? value : Arg(key + "params");
        if (param != null) target.SendMessage(Arg(key).ToString(), param, SendMessageOptions.DontRequireReceiver);
        else target.SendMessage(Arg(key).ToString(), SendMessageOptions.DontRequireReceiver);
    }

    private static float Ease(EaseType type, float t)
    {
        const float back = 1.70158f * 1.525f;
        switch (type)
        {
            case EaseType.easeInQuad: return t * t;
            case EaseType.easeOutQuad: return 1f - (1f - t) * (1f - t);
            case EaseType.easeInCubic: return t * t * t;
            case EaseType.easeOutCubic: return 1f - MathF.Pow(1f - t, 3f);
            case EaseType.easeInQuart: return t * t * t * t;
            case EaseType.easeOutSine: return MathF.Sin(t * MathF.PI / 2f);
            case EaseType.easeOutExpo: return t >= 1f ? 1f : 1f - MathF.Pow(2f, -10f * t);
            case EaseType.easeInOutBounce: return t < 0.5f ? (1f - Bounce(1f - 2f * t)) / 2f : (1f + Bounce(2f * t - 1f)) / 2f;
            case EaseType.easeInOutBack:
                return t < 0.5f
                    ? MathF.Pow(2f * t, 2f) * ((back + 1f) * 2f * t - back) / 2f
                    : (MathF.Pow(2f * t - 2f, 2f) * ((back + 1f) * (2f * t - 2f) + back) + 2f) / 2f;
            case EaseType.easeOutElastic:
                if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
                return MathF.Pow(2f, -10f * t) * MathF.Sin((10f * t - 0.75f) * (2f * MathF.PI / 3f)) + 1f;
            case EaseType.easeInOutElastic:
                if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
                float s = MathF.Sin((20f * t - 11.125f) * (2f * MathF.PI / 4.5f));
                return t < 0.5f ? -(MathF.Pow(2f, 20f * t - 10f) * s) / 2f : MathF.Pow(2f, -20f * t + 10f) * s / 2f + 1f;
            default: return t;
        }
    }

    private static float Bounce(float t)
    {
        if (t < 1f / 2.75f) return 7.5625f * t * t;
        if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
        if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
        t -= 2.625f / 2.75f;
        return 7.5625f * t * t + 0.984375f;
    }
}
