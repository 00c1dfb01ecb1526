// Stand-in for UnityEngine.AudioClip (Unity engine): no samples, only a length.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        private float _length;

        public float length => _length;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, _length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
        }
    }
}
