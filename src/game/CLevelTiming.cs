using UnityEngine;

namespace game
{
    /// <summary>
    /// The level clock. It runs from the level's start (CLevelController.OnLevelStarted) until
    /// StopTimer, not while frozen, and gives the medal the time earns by the level's timings.
    /// </summary>
    public class CLevelTiming : MonoBehaviour
    {
        public static CLevelTiming Instance { get; private set; }

        [HideInInspector] public float GameMainTimer;
        // Seconds added to (or, when negative, taken from) the level time from outside the clock.
        [HideInInspector] public float ExternalChangedTime;

        // Bronze, silver and gold time limits, as CLevelConfig.LevelTimings gives them.
        private float[] _levelTimings;
        private bool _isRunning;
        private bool _isStopped;
        private float _freezeTimeLeft;

        /// <summary>
        /// 3 for gold, 2 for silver, 1 for bronze: the best medal whose time limit the level time is
        /// within; a finished level earns at least bronze.
        /// </summary>
        public int CurrentMedal
        {
            get
            {
                var time = GameMainTimer + ExternalChangedTime;
                var medal = 1;
                for (var i = 1; i < _levelTimings.Length; i++)
                {
                    if (time <= _levelTimings[i])
                        medal = i + 1;
                }
                return medal;
            }
        }

        /// <summary>
        /// Stops the clock for the given seconds; freezes in a row add up.
        /// </summary>
        public void FreezeTimer(float time)
        {
            _freezeTimeLeft += time;
        }

        public void StopTimer()
        {
            _isStopped = true;
        }

        private void Awake()
        {
            Instance = this;
        }

        private void Start()
        {
            _levelTimings = CLevelConfig.Instance.LevelTimings;
            CLevelController.Instance.OnLevelStarted.AddListener(() => _isRunning = true);
        }

        private void Update()
        {
            if (!_isRunning || _isStopped)
                return;
            if (_freezeTimeLeft > 0f)
            {
                _freezeTimeLeft -= Time.deltaTime;
                return;
            }
            GameMainTimer += Time.deltaTime;
        }
    }
}
