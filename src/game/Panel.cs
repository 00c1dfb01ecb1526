using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace game {
	/// <summary>
	/// A panel with a parent is part of a stack: opening it marks the parent as having an active
	/// child, and closing it hands control back to the parent. A panel without a parent is a root
	/// and never closes itself.
	/// </summary>
	public class Panel : MonoBehaviour {
		[SerializeField] private Panel _parent;
		public bool IsIgnoreEsc;
		public bool PauseTimeWhileOpened;
		public GameObject ButtonHolder;

		private List<Button> _selfButtons;
		private float _lastTimeScale;

		public UnityEvent OnPanelOpened = new UnityEvent();

		public bool IsCurrent => gameObject.activeSelf && !IsChildActive;
		public bool IsChildActive { get; set; }

		public static bool SomePanelOpened { get; private set; }


		private void Start() {
			_selfButtons = (ButtonHolder != null
				? ButtonHolder.GetComponentsInChildren<Button>()
				: gameObject.GetComponentsInChildren<Button>()).ToList();
		}

		private void Update() {
			// Only the topmost panel of a chain reacts to Escape, so one key press closes one
			// level and not the whole stack.
			if (_parent == null || !IsCurrent || IsIgnoreEsc) {
				return;
			}

			if (Input.GetKeyDown(KeyCode.Escape)) {
				Close();
			}
		}

		public void Open() {
			// A child can open only while its parent is the current panel, so a panel that is
			// covered cannot spawn a second branch. A panel already open opens again, as its
			// child's Close does.
			if (_parent != null && !_parent.IsCurrent && !gameObject.activeSelf) {
				return;
			}

			if (_parent != null) {
				_parent.IsChildActive = true;
			}

			if (PauseTimeWhileOpened && !gameObject.activeSelf) {
				// The previous scale is stored so that closing restores it, rather than forcing it
				// back to 1; a panel already open keeps the one it stored.
				_lastTimeScale = Time.timeScale;
				Time.timeScale = 0;
			}

			gameObject.SetActive(true);
			if (_parent != null) {
				SomePanelOpened = true;
			}

			OnPanelOpened.Invoke();
		}

		public void Close() {
			// Root panels and covered panels ignore Close.
			if (!IsCurrent || _parent == null) {
				return;
			}

			if (PauseTimeWhileOpened) {
				Time.timeScale = _lastTimeScale;
			}

			gameObject.SetActive(false);
			// This is one shared flag, so closing any child clears it even if another child is
			// still open.
			SomePanelOpened = false;
			if (_parent == null) {
				return;
			}

			_parent.IsChildActive = false;
			// Calling Open on the parent runs its OnPanelOpened listeners again, which lets the
			// parent refresh its data.
			_parent.Open();
		}
	}
}
