using UnityEngine;


namespace game {
	/// <summary>
	/// Escape opens this panel only when neither it nor any of its children is already showing, so
	/// it cannot fight with Panel's own Escape handling.
	/// </summary>
	public class PanelOnEsc : MonoBehaviour {
		[SerializeField] private Panel _panel;

		private void Update() {
			if (Input.GetKeyDown(KeyCode.Escape) && !_panel.IsCurrent && !_panel.IsChildActive) {
				_panel.Open();
			}
		}
	}
}
