/*
 * Level intro panel. It fills the level name and description from localized text, pauses time
 * while shown and resumes it on close.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace game {
	public class StartPanel : MonoBehaviour {
		public UnityEvent OnStartPanelClose = new UnityEvent();
		private TextReplaceController _textReplaceController;
		private Transform _contentTransform;

		private void Awake() {
			_textReplaceController = GameController.Instance.GetTextReplaceController();
			// The texts are found through the child names "content", "Episode" and "Level_text".
			_contentTransform = transform.Find("content");
		}

		private void Start() {
			SetDescription();
			SetGoals();
		}

		private void SetGoals() {
		}

		private void SetDescription() {
			var nameText = _contentTransform.Find("Episode");
			nameText.GetComponent<Text>().text = _textReplaceController.GetCurrentLevelNameText();
			var descriptionText = _contentTransform.Find("Level_text");
			descriptionText.GetComponent<Text>().text = _textReplaceController.GetCurrentLevelDescriptionText();
		}

		public void ShowPanel() {
			Time.timeScale = 0;
			gameObject.SetActive(true);
		}

		public void ClosePanel() {
			gameObject.SetActive(false);
			// The time scale goes back to 1, not to any earlier value, before listeners run.
			Time.timeScale = 1;
			OnStartPanelClose.Invoke();
		}
	}
}
