// Stand-in for UnityEngine.Time (Unity engine).
namespace UnityEngine
{
    public static class Time
    {
        internal static double _time, _unscaledTime, _levelLoadTime;
        internal static float _deltaTime, _unscaledDeltaTime, _timeScale = 1f;
        internal static int _frameCount;
        // The new level's time starts with the first frame after its load.
        internal static bool _levelLoaded;

        public static float time => (float)_time;
        public static float deltaTime => _deltaTime;
        public static float unscaledDeltaTime => _unscaledDeltaTime;
        public static float timeSinceLevelLoad => (float)(_time - _levelLoadTime);
        public static int frameCount => _frameCount;

        public static float timeScale
        {
            get => _timeScale;
            set => _timeScale = value < 0f ? 0f : value;
        }

        internal static void Advance(float unscaledDelta)
        {
            _frameCount++;
            _unscaledDeltaTime = unscaledDelta;
            // This stub does not cap deltaTime, whereas Unity clamps it to Time.maximumDeltaTime,
            // which is a third of a second by default.
            _deltaTime = unscaledDelta * _timeScale;
            _unscaledTime += unscaledDelta;
            _time += _deltaTime;
            if (_levelLoaded) _levelLoadTime = _time;
            _levelLoaded = false;
        }

        internal static void Reset()
        {
            _time = _unscaledTime = _levelLoadTime = 0;
            _deltaTime = _unscaledDeltaTime = 0f;
            _timeScale = 1f;
            _frameCount = 0;
            _levelLoaded = false;
        }
    }
}
