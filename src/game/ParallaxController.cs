/*
 * Scrubs the "Parallax" animation by horizontal mouse position rather than by time.
 */
using UnityEngine;

namespace game {
	public class ParallaxController : MonoBehaviour {
		private Animator _parallaxAnimator;

		
		private void Awake() {
			_parallaxAnimator = GetComponent<Animator>();
		}

		private void Update() {
			if (_parallaxAnimator != null) {
				// With the mouse at x 480 on a 960-wide screen, the clip is held at 0.5, its
				// midpoint.
				_parallaxAnimator.Play(
					"Parallax", 0, 
					Mathf.Clamp(Input.mousePosition.x / Screen.width, 0, 0.9999999f));
			}
		}
	}
}
