/*
 * Picks the screen and window resolutions at startup and keeps them in line with the player's
 * full-screen choice. The coroutine shrinks the window to 320x240 and reads back the monitor
 * resolution for up to 128 two-frame passes. It then clamps that resolution to an aspect ratio
 * between 4:3 and 16:9 and derives a 16:9 window size, which decides whether window mode is
 * allowed. After the check, LateUpdate watches Screen.fullScreen, saves each change to the profile
 * and reapplies the matching mode.
 */
using System.Collections;
using UnityEngine;

namespace game
{
    public class CScreenResolutionController : MonoBehaviour
    {
        public GameObject WarningPanelPrefab;

        private GameObject _warningPanel;
        private bool _isCurrentFullScreen;
        private Resolution _fullScreenResolution;
        private Resolution _lowResolution;
        /// <summary>
        /// LateUpdate ignores full-screen changes until this is set at the end of the resolution
        /// check.
        /// </summary>
        public bool IsCheckWindowHeightCoroutineFinished;
        private GameController _gameController;
        private CProfileManager _profileManager;

        private void Start()
        {
            _gameController = GameController.Instance;
            _profileManager = _gameController.GetProfileManager();
            StartCoroutine(CheckWindowHeght(_profileManager.CommonGameData.IsFullScreen));
        }

        private void SetFullScreen()
        {
            PlayerPrefs.SetInt("UnitySelectMonitor", 0);
            Screen.SetResolution(_fullScreenResolution.width, _fullScreenResolution.height, true);
            StartCoroutine(PlayerPrefsSetFullscreenToFalse());
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }

        private void SetWindowMode()
        {
            // When the profile does not allow window mode, this switches to full screen instead.
            if (!_profileManager.CommonGameData.IsWindowModeAllowed == true)
            {
                SetFullScreen();
                return;
            }

            PlayerPrefs.SetInt("UnitySelectMonitor", 0);
            Screen.SetResolution(_lowResolution.width, _lowResolution.height, false);
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
        }

        /// <summary>
        /// Creates the panel on first use and configures its camera and texts; later calls only
        /// reactivate it.
        /// </summary>
        private void ShowWarningPanel()
        {
            if (_warningPanel == null)
            {
                _warningPanel = Instantiate(WarningPanelPrefab);
                _warningPanel.GetComponent<Canvas>().worldCamera = Camera.main;
                _gameController.GetTextReplaceController().SetPanelParameter(_warningPanel);
            }
            else
            {
                _warningPanel.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// FS is the saved full-screen preference; it is applied once the resolutions are known.
        /// </summary>
        private IEnumerator CheckWindowHeght(bool FS)
        {
            PlayerPrefs.SetInt("UnitySelectMonitor", 0);
            // Set resolution temporarily to 320x240
            _fullScreenResolution = new Resolution { width = 320, height = 240 };
            Screen.SetResolution(320, 240, false);

            // 128 is an arbitrary value
            for (int i = 0; i < 128 && _fullScreenResolution.width <= 320; ++i)
            {
                // After each frame, the larger reported width is kept, so the loop ends as soon as
                // the width rises above 320.
                yield return new WaitForEndOfFrame();
                if (_fullScreenResolution.width < Screen.currentResolution.width)
                    _fullScreenResolution = Screen.currentResolution;

                // Double-check as some OS may delay setting resolution (macOS, Windows 10)
                yield return null;
                if (_fullScreenResolution.width < Screen.currentResolution.width)
                    _fullScreenResolution = Screen.currentResolution;
            }

            // A measured size below 100 pixels on either side quits the application.
            if (_fullScreenResolution.width < 100 || _fullScreenResolution.height < 100)
            {
                Debug.Log("Lowest resolution:" + _fullScreenResolution.width + "X" + _fullScreenResolution.height);
                Application.Quit();
            }
            // Taller than 4:3: for 1280x1024, 3840 < 4096, so the height becomes 960.
            if (_fullScreenResolution.width * 3 < _fullScreenResolution.height * 4)
            {
                Debug.Log("Bad monitor (< 4/3):" + _fullScreenResolution.width + "X" + _fullScreenResolution.height);
                _fullScreenResolution.height = _fullScreenResolution.width * 3 / 4;
            }
            // to correct monitor resolutions like 2560x1619
            if (_fullScreenResolution.width * 9 > _fullScreenResolution.height * 16)
                _fullScreenResolution.width = _fullScreenResolution.height * 16 / 9;

            // Calculate correct resolution
            int rH = Screen.currentResolution.height / 12;
            // The window size uses the monitor's current resolution rather than the clamped one,
            // taking the smaller of height/12 and width/18 as the unit.
            int rW = Screen.currentResolution.width / 18;
            rH = Mathf.Min(rH, rW);
            // For 1920x1080 the unit is min(90, 106) = 90, which gives a 1440x810 window.
            _lowResolution = new Resolution { height = rH * 9, width = rH * 16 };

            // Window mode is allowed only when the derived window is taller than 500 pixels; 810
            // passes.
            _profileManager.CommonGameData.IsWindowModeAllowed = (_lowResolution.height > 500);

            if (FS == true)
                SetFullScreen();
            else
                SetWindowMode();

            IsCheckWindowHeightCoroutineFinished = true;

            yield break;
        }

        private void OnDestroy()
        {
            PlayerPrefs.SetInt("Screenmanager Is Fullscreen mode", 0);
        }

        private void OnApplicationQuit()
        {
            PlayerPrefs.SetInt("Screenmanager Is Fullscreen mode", 0);
        }

        /// <summary>
        /// Waits one frame after a full-screen switch and then writes 0 to the saved full-screen
        /// key.
        /// </summary>
        IEnumerator PlayerPrefsSetFullscreenToFalse()
        {
            yield return null;
            PlayerPrefs.SetInt("Screenmanager Is Fullscreen mode", 0);
        }

        /// <summary>
        /// _isCurrentFullScreen starts false, so the first frame after the check that finds full
        /// screen applies it and saves it to the profile.
        /// </summary>
        private void LateUpdate()
        {
            if (!IsCheckWindowHeightCoroutineFinished)
                return;

            if (Screen.fullScreen != _isCurrentFullScreen)
            {
                _isCurrentFullScreen = Screen.fullScreen;

                _gameController.Profile.CommonGameData.IsFullScreen = _isCurrentFullScreen;
                if (_isCurrentFullScreen)
                    SetFullScreen();
                else
                    SetWindowMode();
            }
        }
    }
}
