// Stand-in for the engine's Java bridge (AndroidJavaClass): there is no Java runtime here. The device's
// plugins answer as on a fresh install: a static isFirstRun is true once per device (the device keeps that
// in its preferences, saved at once); every call is kept in Calls and logged, and others return the default.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaClass
    {
        /// <summary>Stand-in only: the calls made, as class, method and arguments, oldest first.</summary>
        public static readonly List<(string className, string methodName, object[] args)> Calls =
            new List<(string className, string methodName, object[] args)>();

        private readonly string className;

        public AndroidJavaClass(string className) { this.className = className; }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            lock (Calls)
                Calls.Add((className, methodName, args));
            Debug.Log("AndroidJavaClass: " + className + "." + methodName + "(" + string.Join(", ", args) + ")");
            if (methodName == "isFirstRun" && typeof(ReturnType) == typeof(bool))
            {
                var key = className + ".firstRunDone";
                bool first = PlayerPrefs.GetInt(key) == 0;
                PlayerPrefs.SetInt(key, 1);
                PlayerPrefs.Save();
                return (ReturnType)(object)first;
            }
            return default;
        }
    }
}
