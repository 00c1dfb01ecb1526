/*
 * Relays Unity pointer enter and exit events on a UI object to inspector-assignable events that
 * carry the object itself.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace game {
	public class UnityGameObjectEvent : UnityEvent<GameObject> { }
	
	public class PointerInterface : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
		public UnityGameObjectEvent PointerEnter = new UnityGameObjectEvent();
		public UnityGameObjectEvent PointerExit = new UnityGameObjectEvent();
		
		public void OnPointerEnter(PointerEventData eventData) {
			// Passing gameObject lets one listener tell which of several objects fired.
			PointerEnter.Invoke(gameObject);
		}

		public void OnPointerExit(PointerEventData eventData) {
			PointerExit.Invoke(gameObject);
		}
	}
}
