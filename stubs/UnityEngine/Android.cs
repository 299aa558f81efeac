// Stand-in for the engine's Java bridge (AndroidJavaClass): there is no Java runtime here, so calls log and return the default value.
namespace UnityEngine
{
    public class AndroidJavaClass
    {
        private readonly string className;

        public AndroidJavaClass(string className) { this.className = className; }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            Debug.Log("AndroidJavaClass: no Java runtime here; " + className + "." + methodName + " returns default");
            return default;
        }
    }
}
