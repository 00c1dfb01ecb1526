/*
 * Base for tutorial conditions: subclasses subscribe to game events in Init and call Trigger,
 * which raises OnTriggerActivated once until IsTriggered is cleared.
 */
using UnityEngine;
using UnityEngine.Events;
using Interactable;

namespace game
{
    public abstract class GameEventTrigger : MonoBehaviour
    {
        [HideInInspector]
        public UnityEvent OnTriggerActivated = new UnityEvent();
        public bool HideTrigger;
        /// <summary>
        /// Set by subclasses that capture a scene object, and returned by GetDynamicObject for
        /// arrow placement.
        /// </summary>
        protected GameObject DynamicObject;

        public bool IsTriggered { get; set; }
        
        protected void Trigger()
        {
            // Repeated calls while already triggered do nothing, so the event fires once per
            // activation.
            if (IsTriggered)
                return;
            IsTriggered = true;
            OnTriggerActivated.Invoke();
        }

        public virtual void Init()
        {

        }

        public virtual GameObject GetDynamicObject()
        {
            return DynamicObject;
        }
    }
}
