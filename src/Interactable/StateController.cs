using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Interactable
{
    /// <summary>
    /// Runs an object's stages in order. Each stage gets a new transition when it becomes current;
    /// when that transition finishes the next stage becomes current, and after the last one there is
    /// no current stage.
    /// </summary>
    public class StateController : MonoBehaviour, IStateController
    {
        public List<StateData> States = new List<StateData>();

        private int _currentIndex = -1;

        public UnityEvent<StateInfo> OnNewCurrentState { get; } = new UnityEvent<StateInfo>();
        public UnityEvent<StateTransition> OnStateTransitionStarted { get; } = new UnityEvent<StateTransition>();
        public UnityEvent OnAllStatesFinished { get; } = new UnityEvent();

        public StateData CurrentStateData => _currentIndex >= 0 ? States[_currentIndex] : null;

        public int StatesCount => States.Count;

        public StateData GetStateByName(string stateName)
        {
            return States.Find(s => s.StateName == stateName);
        }

        public void SetStateByName(string stateName)
        {
            // Setting the current stage again restarts it.
            SetCurrentState(States.FindIndex(s => s.StateName == stateName));
        }

        public void ForwardToState(string stateName)
        {
            // Only moves ahead; a stage behind the current one, or the current one, is left as is.
            var index = States.FindIndex(s => s.StateName == stateName);
            if (index > _currentIndex)
                SetCurrentState(index);
        }

        public void ResetMe()
        {
            States.ForEach(s => s.ResetWorkTime());
            SetCurrentState(0);
        }

        private void SetCurrentState(int index, bool notify = true)
        {
            _currentIndex = index;

            var state = States[index];
            state.PricePayed = false;
            state.Transition = new StateTransition(state);
            state.Transition.OnTransitionStarted.AddListener(OnStateTransitionStarted.Invoke);
            state.Transition.OnTransitionFinished.AddListener(OnTransitionFinished);

            if (notify)
                OnNewCurrentState.Invoke(new StateInfo { State = state, StateIndex = index });
        }

        private void OnTransitionFinished(StateTransition transition)
        {
            // A transition of a stage that is no longer current moves nothing.
            if (CurrentStateData == null || transition != CurrentStateData.Transition)
                return;

            if (_currentIndex + 1 < States.Count)
            {
                SetCurrentState(_currentIndex + 1);
                return;
            }

            _currentIndex = -1;
            OnAllStatesFinished.Invoke();
        }

        private void Awake()
        {
            for (var i = 0; i < States.Count; i++)
                States[i].Index = i;

            // The first stage is current from Awake, so other components can read it in theirs;
            // listeners hear of it in Start.
            if (States.Count > 0)
                SetCurrentState(0, false);
        }

        private void Start()
        {
            if (CurrentStateData != null)
                OnNewCurrentState.Invoke(new StateInfo { State = CurrentStateData, StateIndex = _currentIndex });
        }
    }
}
