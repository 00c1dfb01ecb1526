/*
 * Reads and moves an object's stages in order, and announces a new current stage, started work and
 * the end.
 */
using UnityEngine.Events;

namespace Interactable
{
    public interface IStateController
    {
        /// <summary>
        /// Null after the last stage finishes.
        /// </summary>
        StateData CurrentStateData { get; }
        int StatesCount { get; }

        UnityEvent<StateInfo> OnNewCurrentState { get; }
        UnityEvent<StateTransition> OnStateTransitionStarted { get; }
        UnityEvent OnAllStatesFinished { get; }

        StateData GetStateByName(string stateName);
        void SetStateByName(string stateName);
        void ForwardToState(string stateName);
        void ResetMe();
    }
}
