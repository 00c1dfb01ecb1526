/*
 * Binds the settings controls to the profile. It loads the profile values into the controls on
 * enable, and ApplySettings writes them back, applying volumes, cursor and hints.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game {
	public class SettingsPanelControl : MonoBehaviour {
		public Slider SoundSlider;
		public Slider MusicSlider;
		public Toggle CursorButton;
		public Toggle FullScreenButton;
		public Toggle HintsButton;
		private GameController _gameController;
		private CSoundManager _soundManager;
		private bool _isChangeVideoMode;
		/// <summary>
		/// Set while LoadSettings writes the controls, so that ApplySettings, if hooked to their
		/// change events, does not copy half-loaded values back.
		/// </summary>
		private bool _preventOnValueChangedCall;

		private void Awake() {
			_gameController = GameController.Instance;
			_soundManager = _gameController.GetSoundManager();
		}

		private void OnEnable() {
			LoadSettings();
			// Fullscreen can be toggled only when the common game data allows window mode.
			FullScreenButton.interactable = _gameController.Profile.CommonGameData.IsWindowModeAllowed;
		}

		private void Update() {
			// The toggle mirrors the real screen mode each frame. The flag is off meanwhile, so
			// ChangeVideoMode, if bound to the toggle, does not flip the screen back.
			_isChangeVideoMode = false;
			FullScreenButton.isOn = Screen.fullScreen;
			_isChangeVideoMode = true;
		}

		public void LoadSettings() {
			_preventOnValueChangedCall = true;
			SoundSlider.value = _gameController.Profile.SoundVolume;
			MusicSlider.value = _gameController.Profile.MusicVolume;
			CursorButton.isOn = _gameController.Profile.IsSystemCursor;
			HintsButton.isOn = _gameController.Profile.IsHintsEnabled;
			_preventOnValueChangedCall = false;
		}

		public void ApplySettings() {
			if (_preventOnValueChangedCall) {
				return;
			}

			_gameController.Profile.SoundVolume = SoundSlider.value;
			_gameController.Profile.MusicVolume = MusicSlider.value;
			_gameController.Profile.IsSystemCursor = CursorButton.isOn;
			_gameController.Profile.IsHintsEnabled = HintsButton.isOn;
			_soundManager.SetMusicVolume(_gameController.Profile.MusicVolume);
			_soundManager.SetSoundVolume(_gameController.Profile.SoundVolume);
			_gameController.SetDefaultCursor();
			// Turning hints off also hides every tutorial hint already in the scene.
			if (!HintsButton.isOn) {
				AllHintOff();
			}
		}

		public void PlayExampleSound() {
			var source = gameObject.GetComponent<AudioSource>();
			if (!source.isPlaying) {
				source.Play();
			}

		}

		public void ChangeVideoMode() {
			if (!_isChangeVideoMode) {
				return;
			}

			Screen.fullScreen = !Screen.fullScreen;
		}

		private void AllHintOff() {
			var hints = FindObjectsOfType<CTutorialHint>();
			foreach (var hint in hints) {
				hint.Hide();
			}
		}
	}
}
