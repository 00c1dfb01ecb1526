/*
 * Turns Unity pointer events on this object into four UnityEvents (enter, exit, left release,
 * right release) that other components subscribe to. The object's collider decides whether it
 * reacts: a disabled or missing collider counts as disabled interaction, and IsInteractionDisabled
 * switches that collider. Awake caches the collider that Start, the property and the handlers
 * read. Enter and click handling share frame numbers in CommonIncludes, so across all controllers
 * at most one enter event and one click event fire per frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using game;

namespace Interactable
{
    public class InteractionController : MonoBehaviour, IMouseEvents, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        public UnityEngine.Events.UnityEvent OnMouseEnterInteraction { get; } = new UnityEngine.Events.UnityEvent();
        public UnityEngine.Events.UnityEvent OnMouseLeftDownInteraction { get; } = new UnityEngine.Events.UnityEvent();
        public UnityEngine.Events.UnityEvent OnMouseRightDownInteraction { get; } = new UnityEngine.Events.UnityEvent();
        public UnityEngine.Events.UnityEvent OnMouseExitInteraction { get; } = new UnityEngine.Events.UnityEvent();

        public bool DisableOnStart;
        public bool InteractionLock { get; set; }

        private Collider2D _collider;
        private Collider _collider3d;

        private bool _isMouseOver;

        public virtual bool IsInteractionDisabled
        {
            get
            {
                // With no collider the object counts as permanently disabled. A 2D collider takes
                // priority over a 3D one.
                if (_collider == null && _collider3d == null)
                    return true;

                return _collider != null ? !_collider.enabled : !_collider3d.enabled;
            }
            set
            {
                // While InteractionLock is set, writes are dropped, including the one Start makes
                // for DisableOnStart.
                if (InteractionLock)
                    return;

                if (_collider != null)
                    _collider.enabled = !value;
                else if (_collider3d != null)
                    _collider3d.enabled = !value;

                // Disabling while the pointer is over the object fires exit, so listeners leave
                // their hover state. Re-enabling fires no enter.
                if (value && _isMouseOver)
                    OnMouseExitInteraction.Invoke();
            }
        }

        public void ClearAllListeners()
        {
            OnMouseEnterInteraction.RemoveAllListeners();
            OnMouseExitInteraction.RemoveAllListeners();
            OnMouseLeftDownInteraction.RemoveAllListeners();
            OnMouseRightDownInteraction.RemoveAllListeners();
        }

        private void Awake()
        {
            // The 3D collider is looked up only when there is no 2D one, so at most one of the two
            // fields is set.
            _collider = GetComponent<Collider2D>();

            if (_collider == null)
                _collider3d = GetComponent<Collider>();
        }

        private void Start()
        {
            if (DisableOnStart)
                IsInteractionDisabled = true;
        }

        #region Handlers

        public void OnPointerEnter(PointerEventData eventData)
        {
            // Set before the disabled check, so the property setter knows about hover even when no
            // enter event was fired.
            _isMouseOver = true;

            if (IsInteractionDisabled || CommonIncludes.LastMouseEnterFrameNumber == Time.frameCount) 
                return;

            CommonIncludes.LastMouseEnterFrameNumber = Time.frameCount;
            OnMouseEnterInteraction.Invoke();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            _isMouseOver = false;

            if (IsInteractionDisabled)
                return;

            OnMouseExitInteraction.Invoke();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (IsInteractionDisabled)
                return;

            // Listeners run on release, not on press. The left branch stamps the shared frame
            // number first, so a left and a right release in the same frame fire only the left
            // event.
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

        public void OnPointerClick(PointerEventData eventData)
        {
        }

        #endregion
    }
}
