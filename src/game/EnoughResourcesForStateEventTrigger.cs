/*
 * Fires once when the level can pay for TargetObject's current state, then stops listening.
 */
using Interactable;
using UnityEngine;

namespace game
{
    public class EnoughResourcesForStateEventTrigger : GameEventTrigger
    {
        public InteractableObject TargetObject;
        public string StateName;

        private CLevelController _levelController;

        public override void Init()
        {
            _levelController = CLevelController.Instance;
            _levelController.OnResourceCountChange.AddListener(OnResourceCountChange);
        }
        
        private void OnResourceCountChange()
        {
            var state = TargetObject.CurrentStateData;
            // Returns without action when the object has no current state. It also returns when
            // StateName is set and equals the current state's name.
            if (state == null || (!string.IsNullOrEmpty(StateName) && state.StateName == StateName))
                return;

            if (_levelController.EnoughResources(state.Price.Resources))
            {
                Trigger();
                // Removing the listener makes this a one-shot trigger.
                _levelController.OnResourceCountChange.RemoveListener(OnResourceCountChange);
            }
            else
            {
                IsTriggered = false;
            }      
        }
    }
}
