/*
 * Fires as soon as a transition into the named state begins on the object.
 */
using UnityEngine;
using UnityEngine.Events;
using Interactable;


namespace game
{
    public class StateStartedEventTrigger : GameEventTrigger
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
                Trigger();
            }
        }
    }
}
