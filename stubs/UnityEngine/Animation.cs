// Stand-in for the engine's animation types: curves evaluate for real; the Animator keeps its parameters and played state (no controller graph runs).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Keyframe
    {
        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }

        public float time { get; set; }
        public float value { get; set; }
        public float inTangent { get; set; }
        public float outTangent { get; set; }
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] private List<Keyframe> keyList = new List<Keyframe>();

        public AnimationCurve() { }

        public AnimationCurve(params Keyframe[] keys)
        {
            foreach (var k in keys) AddKey(k);
        }

        // Keys stay sorted by time; a key at a time already taken is refused (-1).
        public int AddKey(Keyframe key)
        {
            int i = 0;
            while (i < keyList.Count && keyList[i].time < key.time) i++;
            if (i < keyList.Count && keyList[i].time == key.time) return -1;
            keyList.Insert(i, key);
            return i;
        }

        // Cubic Hermite between the neighbouring keys; clamped to the end values outside them.
        public float Evaluate(float time)
        {
            int n = keyList.Count;
            if (n == 0) return 0f;
            if (time <= keyList[0].time) return keyList[0].value;
            if (time >= keyList[n - 1].time) return keyList[n - 1].value;
            int i = 1;
            while (keyList[i].time < time) i++;
            Keyframe a = keyList[i - 1], b = keyList[i];
            float dt = b.time - a.time;
            float s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * a.outTangent * dt
                 + (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * b.inTangent * dt;
        }
    }

    public class RuntimeAnimatorController : Object
    {
    }

    public enum AnimatorControllerParameterType
    {
        Float = 1,
        Int = 3,
        Bool = 4,
        Trigger = 9,
    }

    public class AnimatorControllerParameter
    {
        public string name { get; set; }
        public AnimatorControllerParameterType type { get; set; }
        public float defaultFloat { get; set; }
        public int defaultInt { get; set; }
        public bool defaultBool { get; set; }
    }

    public struct AnimatorStateInfo
    {
    }

    // src overrides the state callbacks; no state machine runs here to call them.
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, AnimatorControllerParameter> declared = new Dictionary<string, AnimatorControllerParameter>();
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        private readonly HashSet<string> triggers = new HashSet<string>();
        private readonly List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float playbackTime { get; set; }

        /// <summary>Stand-in only: the state last asked for by Play, "" before any.</summary>
        public string CurrentState { get; private set; } = "";

        // The controller's parameters: here, each name the code has set so far.
        public AnimatorControllerParameter[] parameters => new List<AnimatorControllerParameter>(declared.Values).ToArray();

        private void Declare(string name, AnimatorControllerParameterType type)
        {
            if (!declared.ContainsKey(name)) declared[name] = new AnimatorControllerParameter { name = name, type = type };
        }

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);

        public void Play(string stateName, int layer, float normalizedTime) => CurrentState = stateName;

        public void SetTrigger(string name) { Declare(name, AnimatorControllerParameterType.Trigger); triggers.Add(name); }
        public void ResetTrigger(string name) => triggers.Remove(name);

        /// <summary>Stand-in only: whether the trigger is set and not yet reset.</summary>
        public bool IsTriggerSet(string name) => triggers.Contains(name);

        public void SetBool(string name, bool value) { Declare(name, AnimatorControllerParameterType.Bool); bools[name] = value; }
        public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;

        public void SetInteger(string name, int value) { Declare(name, AnimatorControllerParameterType.Int); ints[name] = value; }
        public int GetInteger(string name) => ints.TryGetValue(name, out var v) ? v : 0;

        public void SetFloat(string name, float value) { Declare(name, AnimatorControllerParameterType.Float); floats[name] = value; }
        public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0f;

        // The controller's behaviour of that type: one instance per animator, made when first asked.
        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            foreach (var b in behaviours)
                if (b is T t) return t;
            var created = ScriptableObject.CreateInstance<T>();
            behaviours.Add(created);
            return created;
        }

        // Parameters and state go back to their defaults.
        public void Rebind()
        {
            floats.Clear();
            ints.Clear();
            bools.Clear();
            triggers.Clear();
            CurrentState = "";
        }

        public void StopPlayback() { }
    }
}
