// Stand-in for UnityEngine.YieldInstruction, WaitForSeconds, WaitForEndOfFrame and AsyncOperation (Unity engine).
namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Unlike Unity, where the engine advances these, only internal code sets them.
        /// </summary>
        internal bool _isDone;
        internal float _progress;

        public bool isDone => _isDone;
        public float progress => _progress;
        public bool allowSceneActivation { get; set; } = true;
    }
}
