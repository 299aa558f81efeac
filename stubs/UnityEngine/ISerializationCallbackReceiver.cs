// Stand-in for the engine's ISerializationCallbackReceiver: hooks JsonUtility calls on an object before writing it and after reading it.
namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }
}
