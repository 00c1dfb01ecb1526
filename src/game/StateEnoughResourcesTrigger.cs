/*
 * Raises TriggerOn when the watched object is in TargetStateName and the level can afford that
 * state's price, and raises TriggerOff when either condition stops holding. The check runs again
 * on every resource-count change and every state change. The _isOn flag makes each event fire only
 * on a transition, not on every check.
 */
using Interactable;
using UnityEngine;
using UnityEngine.Events;

namespace game
{
    public class StateEnoughResourcesTrigger : MonoBehaviour
    {
        public InteractableObject InteractableObject;
        public string TargetStateName;
        public UnityEvent TriggerOn;
        public UnityEvent TriggerOff;

        private CLevelController _levelController;
        private StateData _targetState;
        private bool _isOn;

        void Start()
        {
            _levelController = CLevelController.Instance;
            _targetState = InteractableObject.StatesApi.GetStateByName(TargetStateName);

            // A missing state disables the component before any listener is added, so neither
            // event ever fires.
            if (_targetState == null)
            {
                Debug.LogError("Target state not found!");
                enabled = false;
                return;
            }

            _levelController.OnResourceCountChange.AddListener(OnResourceCountChange);
            InteractableObject.StatesApi.OnNewCurrentState.AddListener((stateData) => { OnResourceCountChange();});
        }

        public void OnResourceCountChange()
        {
            // Comparing by reference means the current state must be the very StateData object
            // returned by GetStateByName.
            if (InteractableObject.StatesApi.CurrentStateData != _targetState || !_levelController.EnoughResources(_targetState.Price.Resources))
            {
                if (_isOn)
                {
                    _isOn = false;
                    TriggerOff.Invoke();
                }
            }
            else
            {
                if (!_isOn)
                {
                    _isOn = true;
                    TriggerOn.Invoke();
                }
            }
        }
    }
}
