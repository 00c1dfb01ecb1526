/*
 * Fires once when the referenced state machine enters a state whose type name matches
 * StateClassName. The current state is checked at Init and on every state change, and the listener
 * is removed on the first match.
 */
using System;

namespace game
{
    public class CharacterStateEventTrigger : GameEventTrigger
    {
        public CharacterStateMachine StateMachine;
        public string StateClassName;

        public override void Init()
        {
            StateMachine.OnStateChanged.AddListener(OnCharacterStateChanged);
            OnCharacterStateChanged();
        }

        private void OnCharacterStateChanged()
        {
            if (StateMachine.CurrentState != null && StateMachine.CurrentState.Type.ToString() == StateClassName)
            {
                StateMachine.OnStateChanged.RemoveListener(OnCharacterStateChanged);
                Trigger();
            }
        }
    }
}
