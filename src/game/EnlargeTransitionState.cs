/*
 * Grows a gremlin to 1.5 times its size and keeps it as E_GREMLIN_BIG for a fixed time before it
 * shrinks again. Tick scales the animator up, starts a timer coroutine on the worker and switches
 * to IdleState. The timer shows a progress bar for the whole period. When the time is up it waits
 * for any WorkingState to end and then moves the worker to DwindleTransitionState.
 */
using System.Collections;
using UnityEngine;

namespace game
{
    public class EnlargeTransitionState : BaseState
    {
        /// <summary>
        /// Seconds the worker stays enlarged. The progress bar and the wait both use this value.
        /// </summary>
        private static readonly float EnlargedTime = 30f;

        private float _duration;
        private float _passedTime;
        private readonly CWorker _worker;

        public override System.Type Type => typeof(EnlargeTransitionState);

        public EnlargeTransitionState(CWorker worker)
        {
            _worker = worker;
        }

        public override IEnumerator Tick()
        {
            _worker.Animator.Play(CMovingCharacter.Idle);
            GameController.Instance.GetSoundManager().PlayOneShotSound("goblin_enlarge");
            yield return CommonIncludes.UniversalTimeLerp(1f, 1.5f, 1f, (float v) => { _worker.Animator.transform.localScale = new Vector3(v, v, v); } );
            // The timer runs as its own coroutine on the worker, separate from this state's Tick.
            _worker.StartCoroutine(EnlargedCoroutine(_worker));
            _worker.StateMachine.SetState(new IdleState(_worker));
        }

        private static IEnumerator EnlargedCoroutine(CWorker worker)
        {
            worker.WorkerType = E_PEOPLE_TYPE.E_GREMLIN_BIG;
            CLevelController.Instance.GetUnitController().OnWorkersCountChange.Invoke();
            var progressBar = worker.GetComponentInChildren<CProgressBar>(true);
            progressBar.gameObject.SetActive(true);
            // The bar fills over the same EnlargedTime and hides itself when it completes.
            progressBar.StartFilling(EnlargedTime, 0, () => {
                progressBar.gameObject.SetActive(false);
            });
            yield return new WaitForSeconds(EnlargedTime);
            // Work is not interrupted: the shrink is held back, checked each frame, until the
            // worker leaves WorkingState.
            while (worker.StateMachine.CurrentState.Type == typeof(WorkingState))
            {
                yield return null;
            }
            // A worker still walking to a job has its target interaction cancelled before it
            // shrinks.
            if (worker.StateMachine.CurrentState.Type == typeof(MovingToWorkState))
            {
                worker.TargetObject.CancelInteraction();
            }
            worker.StateMachine.SetState(new DwindleTransitionState(worker));
        }
    }
}
