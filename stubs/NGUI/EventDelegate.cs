// Stand-in for NGUI's EventDelegate: one callback in a widget's event list (a delegate, or a method named on a target).
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[System.Serializable]
public class EventDelegate
{
    public delegate void Callback();

    private Callback mCallback;
    [SerializeField] private MonoBehaviour mTarget;
    [SerializeField] private string mMethodName;
    /// <summary>Arguments of the named method, each read from a field or property of an object when the delegate runs.</summary>
    [SerializeField] private Parameter[] mParameters;

    public bool oneShot;

    public EventDelegate() { }

    public EventDelegate(Callback call) { mCallback = call; }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        mTarget = target;
        mMethodName = methodName;
    }

    public bool Execute()
    {
        if (mCallback != null)
        {
            mCallback();
            return true;
        }
        if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return false;
        int count = mParameters == null ? 0 : mParameters.Length;
        // A method whose parameters past the given ones are optional takes their defaults (CloseWindow(bool CascadeClose = false)).
        MethodInfo m = null;
        foreach (MethodInfo candidate in mTarget.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
            ParameterInfo[] ps = candidate.GetParameters();
            if (candidate.Name == mMethodName && ps.Length >= count && (ps.Length == count || ps[count].IsOptional)) m = candidate;
        }
        if (m == null) return false;
        ParameterInfo[] parameters = m.GetParameters();
        object[] args = new object[parameters.Length];
        for (int i = 0; i < args.Length; i++)
        {
            args[i] = i < count ? mParameters[i].value : parameters[i].DefaultValue;
            // An object given for a component parameter stands for its component of that type (OnSelectWindow(UIButton)).
            if (args[i] is GameObject go && typeof(Component).IsAssignableFrom(parameters[i].ParameterType)) args[i] = go.GetComponent(parameters[i].ParameterType);
        }
        m.Invoke(mTarget, args.Length == 0 ? null : args);
        return true;
    }

    /// <summary>One argument: the object itself, or the value of its named field or property.</summary>
    [System.Serializable]
    public class Parameter
    {
        public Object obj;
        public string field;

        public object value
        {
            get
            {
                if (obj == null || string.IsNullOrEmpty(this.field)) return obj;
                // A reference to a scene object stands for the component of it that holds the member.
                GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
                Object[] owners = go != null ? go.GetComponents<Component>() : new[] { obj };
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                foreach (Object owner in owners)
                {
                    FieldInfo f = owner.GetType().GetField(this.field, flags);
                    if (f != null) return f.GetValue(owner);
                    PropertyInfo p = owner.GetType().GetProperty(this.field, flags);
                    if (p != null) return p.GetValue(owner);
                }
                return null;
            }
        }
    }

    private bool Same(Callback call) => mCallback != null && mCallback.Equals(call);

    /// <summary>Runs every delegate of the list in order; a one-shot delegate is removed after it ran.</summary>
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        for (int i = 0; i < list.Count;)
        {
            EventDelegate del = list[i];
            if (del == null)
            {
                list.RemoveAt(i);
                continue;
            }
            del.Execute();
            // The callback may have changed the list.
            if (i >= list.Count || list[i] != del) continue;
            if (del.oneShot)
            {
                list.RemoveAt(i);
                continue;
            }
            i++;
        }
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback) => Add(list, callback, false);

    public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
    {
        if (list == null) return null;
        foreach (EventDelegate d in list)
            if (d != null && d.Same(callback)) return d;
        EventDelegate ed = new EventDelegate(callback) { oneShot = oneShot };
        list.Add(ed);
        return ed;
    }

    public static void Add(List<EventDelegate> list, EventDelegate ev)
    {
        if (list != null && ev != null && !list.Contains(ev)) list.Add(ev);
    }

    public static void Set(List<EventDelegate> list, Callback callback)
    {
        if (list == null) return;
        list.Clear();
        if (callback != null) list.Add(new EventDelegate(callback));
    }

    public static void Set(List<EventDelegate> list, EventDelegate del)
    {
        if (list == null) return;
        list.Clear();
        if (del != null) list.Add(del);
    }

    public static bool Remove(List<EventDelegate> list, Callback callback)
    {
        if (list == null) return false;
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] != null && list[i].Same(callback))
            {
                list.RemoveAt(i);
                return true;
            }
        }
        return false;
    }
}
