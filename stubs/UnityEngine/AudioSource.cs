// Stand-in for UnityEngine.AudioSource (Unity engine): plays nothing, keeps its state.
namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        private bool _playing;
        private float _playStart;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }

        // A clip without a length plays until stopped.
        public bool isPlaying => _playing && (loop || clip == null || clip.length <= 0f || Time.time - _playStart < clip.length);

        public void Play()
        {
            _playing = true;
            _playStart = Time.time;
        }

        public void Stop() { _playing = false; }

        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }
}
