// Stand-in for UnityEngine.AnimatorStateInfo (Unity engine).
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        private readonly int _hash;
        private readonly float _normalizedTime;
        private readonly float _length;

        internal AnimatorStateInfo(int hash, float normalizedTime, float length)
        {
            _hash = hash;
            _normalizedTime = normalizedTime;
            _length = length;
        }

        public float normalizedTime => _normalizedTime;
        public float length => _length;
        public int shortNameHash => _hash;
        public bool IsName(string name) => Animator.StringToHash(name) == _hash;

        // The stand-in has no state tags.
        public bool IsTag(string tag) => false;
    }
}
