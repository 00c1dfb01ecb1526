// Stand-in for UnityEngine.ISerializationCallbackReceiver (Unity engine); Instantiate calls it on copied objects.
namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }
}
