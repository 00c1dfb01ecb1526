/*
 * Spawns localized floating text at a position, lifts it by TextSpeed every frame and destroys it
 * after TextLifetime seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace game {
	public class UiTextController : MonoBehaviour {
		public Text UiTextPrefab;
		public float TextSpeed;
		public float TextLifetime;
		private TextReplaceController _textReplaceController;

		private void Awake() {
			_textReplaceController = GameController.Instance.GetTextReplaceController();
		}

		public void ShowUiText(string textKey, Vector3 pos) {
			var uiText = _textReplaceController.GetTextByKey(textKey);
			var text = Instantiate(UiTextPrefab, transform);
			// Making it the first sibling draws it behind the other children.
			text.transform.SetAsFirstSibling();
			text.text = uiText;
			text.transform.position = pos;
			StartCoroutine(ShowUiText(text));
		}

		IEnumerator ShowUiText(Text text) {
			var timePassed = 0f;
			while (timePassed < TextLifetime) {
				var pos = text.transform.position;
				pos.y += TextSpeed;
				text.transform.position = pos;
				// The timer uses scaled time, so while Time.timeScale is 0 it stalls and the text
				// keeps rising.
				timePassed += Time.deltaTime;
				yield return null;
			}

			Destroy(text.gameObject);
		}
	}
}
