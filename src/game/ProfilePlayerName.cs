/*
 * One profile slot button: it holds the profile name in its child Text, shows or hides a selection
 * image, and exposes the button's click event.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game {
	public class ProfilePlayerName : MonoBehaviour {
		[SerializeField] private Image _selection;
		
		private Text _text;
		private Button _button;
		
		public Button.ButtonClickedEvent OnClicked => _button.onClick;

		public string ProfileName {
			get => _text.text;
			set {
				Button.interactable = string.IsNullOrEmpty(value);
				Text.text = value;
			}
		}
		
		/// <summary>
		/// Lazy lookups let ProfileName be set before Awake runs, for example on an inactive
		/// object. The true argument includes inactive children.
		/// </summary>
		private Text Text => _text ?? (_text = GetComponentInChildren<Text>(true));
		private Button Button => _button ?? (_button = GetComponent<Button>());

		public void SetInteractable(bool isInteractable) {
			_button.interactable = isInteractable;
		}

		public void SetSelected(bool isSelected) {
			_selection.gameObject.SetActive(isSelected);
		}

		private void Awake() {
			_button = GetComponent<Button>();
			_text = GetComponentInChildren<Text>(true);
		}
	}
}
