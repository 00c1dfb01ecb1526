// Stand-in for UnityEngine.Animation (Unity engine, legacy animation): plays nothing.
namespace UnityEngine
{
    public sealed class Animation : Behaviour
    {
        public bool Play() => true;
    }
}
