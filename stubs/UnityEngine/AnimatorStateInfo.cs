// Stand-in for UnityEngine.AnimatorStateInfo (Unity engine).
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        private readonly float _normalizedTime;
        private readonly float _length;

        internal AnimatorStateInfo(float normalizedTime, float length)
        {
            _normalizedTime = normalizedTime;
            _length = length;
        }

        public float normalizedTime => _normalizedTime;
        public float length => _length;

        // The stand-in has no state tags.
        public bool IsTag(string tag) => false;
    }
}
