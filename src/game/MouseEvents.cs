/*
 * Turns Unity mouse messages on this object's collider into four UnityEvents, gated by whether
 * that collider is enabled. A Collider2D is used if present, otherwise a 3D Collider.
 * IsInteractionDisabled reads and writes the collider's enabled flag. While InteractionLock is
 * true, writes to it are ignored. Clicks fire on button release, and a frame number shared through
 * CommonIncludes lets at most one click event fire per frame across all instances.
 */
namespace game
{
	using UnityEngine;
	using UnityEngine.Events;
	using Interactable;
	public class MouseEvents : UnityEngine.MonoBehaviour, IMouseEvents
	{
		private Collider2D _collider;
		private Collider _collider3d;

		public bool InteractionLock { get; set; } = false;

		public virtual bool IsInteractionDisabled
		{
			get 
			{
				if (_collider)
				{
					return !_collider.enabled;
				}

				return !_collider3d.enabled;
			}
			set 
			{
				// Writes are dropped silently, so the collider keeps whatever state it had when
				// the lock was set.
				if (InteractionLock)
				{
					return;
				}

				if (_collider != null)
				{
					_collider.enabled = !value;
				}
				else
				{
					_collider3d.enabled = !value;
				}
				
			}
		}

		public UnityEvent OnMouseEnterInteraction { get; } = new UnityEvent();
		
		public UnityEvent OnMouseLeftDownInteraction { get; } = new UnityEvent();
		
		public UnityEvent OnMouseRightDownInteraction { get; } = new UnityEvent();
		
		public UnityEvent OnMouseExitInteraction { get; } = new UnityEvent();
		
		public void ClearAllListeners()
		{
			OnMouseEnterInteraction.RemoveAllListeners();
			OnMouseExitInteraction.RemoveAllListeners();
			OnMouseLeftDownInteraction.RemoveAllListeners();
			OnMouseRightDownInteraction.RemoveAllListeners();
		}
		
		private void Awake()
		{
			this._collider = gameObject.GetComponent<Collider2D>();

			if (_collider == null)
			{
				_collider3d = gameObject.GetComponent<Collider>();
			}
		}

		protected void OnMouseEnter()
		{
			if (IsInteractionDisabled) return;
			
			OnMouseEnterInteraction.Invoke();
		}

		public void OnMouseOver()
		{
			if (IsInteractionDisabled) return;

			// The shared frame check also stops a right release from firing in the same frame as a
			// left one on this or any other object.
			if (Input.GetMouseButtonUp(0) && CommonIncludes.LastClickFrameNumber != Time.frameCount)
			{
				CommonIncludes.LastClickFrameNumber = Time.frameCount;
				OnMouseLeftDownInteraction.Invoke();
			}

			if (Input.GetMouseButtonUp(1) && CommonIncludes.LastClickFrameNumber != Time.frameCount)
			{
				CommonIncludes.LastClickFrameNumber = Time.frameCount;
				OnMouseRightDownInteraction.Invoke();
			}
		}

		protected void OnMouseExit()
		{
			if (IsInteractionDisabled) return;
			
			OnMouseExitInteraction.Invoke();
		}
	}
}
