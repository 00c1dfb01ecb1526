/*
 * Fires when a transition into the named state finishes rather than when it begins.
 */
using UnityEngine;
using UnityEngine.Events;
using Interactable;


namespace game
{
    public class StateFinishedEventTrigger : GameEventTrigger
    {
        public InteractableObject Object;
        public string StateName;

        public override void Init()
        {
            Object.StatesApi.OnStateTransitionStarted.AddListener(OnStateTransitionStarted);
        }

        private void OnStateTransitionStarted(StateTransition transition)
        {
            if (transition.State.StateName == StateName)
            {
                // The listener is attached per transition, so each matching transition can fire on
                // its own finish.
                transition.OnTransitionFinished.AddListener((StateTransition data) => { Trigger(); });
            }
        }
    }
}
