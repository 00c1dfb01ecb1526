using UnityEngine;


namespace game {
	/// <summary>
	/// Escape opens this panel only when neither it nor any of its children is showing, or was at
	/// the end of the last frame, so it cannot fight with Panel's own Escape handling, whichever
	/// Update runs first.
	/// </summary>
	public class PanelOnEsc : MonoBehaviour {
		[SerializeField] private Panel _panel;
		private bool _wasShowing;

		private void Update() {
			if (Input.GetKeyDown(KeyCode.Escape) && !_panel.IsCurrent && !_panel.IsChildActive && !_wasShowing) {
				_panel.Open();
			}
		}

		private void LateUpdate() {
			_wasShowing = _panel.IsCurrent || _panel.IsChildActive;
		}
	}
}
