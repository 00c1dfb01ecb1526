/*
 * Shows a welcome line with the current profile's name. Awake opens the profile panel, and the
 * text is refreshed whenever the profile manager reports a change.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace game {
	public class ProfileNameButton : MonoBehaviour {
		public Panel ProfilePanel;
		private Text _text;
		private CProfileManager _profileManager;
		private TextReplaceController _textReplaceController;
		
		private void Awake() {
			_text = GetComponentInChildren<Text>();
			_textReplaceController = GameController.Instance.GetTextReplaceController();
			_profileManager = GameController.Instance.GetProfileManager();
			_profileManager.OnUserProfileChanged.AddListener(OnUserProfileChanged);
			ProfilePanel.Open();
		}

		private void Start() {
			// Covers a profile that was loaded before the listener was added, since that change
			// was never heard here.
			if (_profileManager.IsProfileLoaded) {
				OnUserProfileChanged();
			}
		}

		private void OnDestroy() {
			// The profile manager outlives the menu scene.
			_profileManager.OnUserProfileChanged.RemoveListener(OnUserProfileChanged);
		}

		private void OnUserProfileChanged() {
			// The profile name is passed as the parameter of the localized "MainMenu_WelcomeTxt"
			// template.
			_text.text = _textReplaceController.GetTextWithParameter(
				"MainMenu_WelcomeTxt",
				_profileManager.CurrentProfileName);
		}
	}
}
