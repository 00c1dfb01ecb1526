/*
 * Fires OnProgressReached once per matching state transition, the first time that transition's
 * progress reaches TargetProgress. An empty TargetStateName matches every state.
 */
using System;
using Interactable;
using UnityEngine;
using UnityEngine.Events;

namespace Interactable
{
    public class OnStateProgressInvoke : MonoBehaviour
    {
        public UnityEvent OnProgressReached = new UnityEvent();
        public string TargetStateName;
        [Range(0, 1)]
        public float TargetProgress;

        private InteractableObject _interactableObject;
        private bool _isInvoked;

        private void Awake()
        {
            _interactableObject = GetComponentInParent<InteractableObject>();
            _interactableObject.StatesApi.OnStateTransitionStarted.AddListener(OnStateTransitionStarted);
        }

        private void OnStateTransitionStarted(StateTransition transition)
        {
            if (!string.IsNullOrEmpty(TargetStateName) && transition.State.StateName != TargetStateName)
                return;

            // Reset for each new transition, so a later run of the state can fire again.
            _isInvoked = false;

            transition.OnTransitionProgress.AddListener(OnTransitionProgress);
        }

        private void OnTransitionProgress(StateTransition transition)
        {
            // Fires on the first update at or past the target. With TargetProgress 0.5 and updates
            // at 0.3, 0.52 and 0.8, it fires only at 0.52.
            if (transition.Progress >= TargetProgress && !_isInvoked)
            {
                _isInvoked = true;
                OnProgressReached.Invoke();
            }
        }
    }
}
