using UnityEngine;
using UnityEngine.Events;

namespace Interactable
{
    /// <summary>
    /// The work of one stage: Progress runs from 0 to 1 over the stage's WorkTime. It starts with
    /// the first progress added and finishes once, at 1.
    /// </summary>
    public class StateTransition
    {
        public readonly StateData State;

        public float Progress;
        public bool InProgress;
        public bool Finished;

        public readonly UnityEvent<StateTransition> OnTransitionStarted = new UnityEvent<StateTransition>();
        public readonly UnityEvent<StateTransition> OnTransitionProgress = new UnityEvent<StateTransition>();
        public readonly UnityEvent<StateTransition> OnTransitionFinished = new UnityEvent<StateTransition>();

        public StateTransition(StateData state)
        {
            State = state;
        }

        public void AddProgress(float seconds)
        {
            // A stage without work time is done at once.
            AddNormalizedProgress(State.WorkTime > 0f ? seconds / State.WorkTime : 1f);
        }

        public void AddNormalizedProgress(float amount)
        {
            if (Finished)
                return;

            if (!InProgress)
            {
                InProgress = true;
                OnTransitionStarted.Invoke(this);
            }

            Progress = Mathf.Min(1f, Progress + amount);
            OnTransitionProgress.Invoke(this);

            if (Progress < 1f)
                return;

            InProgress = false;
            Finished = true;
            OnTransitionFinished.Invoke(this);
        }

        /// <summary>
        /// Back to zero; a running transition keeps running.
        /// </summary>
        public void ResetProgress()
        {
            Progress = 0f;
            Finished = false;
            OnTransitionProgress.Invoke(this);
        }
    }
}
