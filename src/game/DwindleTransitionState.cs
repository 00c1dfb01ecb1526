/*
 * Shrinks an enlarged worker back to normal size and turns it back into a plain gremlin. Tick
 * plays idle and a sound, scales the animator transform down from 1.5 to 1, then switches to
 * IdleState. The type change and the worker-count notification are done in OnStateExit.
 */
using System.Collections;
using UnityEngine;

namespace game
{
    public class DwindleTransitionState : BaseState
    {
        private CWorker _worker;

        public override System.Type Type => typeof(DwindleTransitionState);

        public DwindleTransitionState(CWorker worker)
        {
            _worker = worker;
        }

        public override IEnumerator Tick()
        {
            _worker.Animator.Play(CMovingCharacter.Idle);
            GameController.Instance.GetSoundManager().PlayOneShotSound("goblin_dwindle");
            yield return CommonIncludes.UniversalTimeLerp(1.5f, 1f, 1f, (float v) => { _worker.Animator.transform.localScale = new Vector3(v, v, v); });
            _worker.StateMachine.SetState(new IdleState(_worker));
        }

        public override void OnStateExit()
        {
            // Because the type is reset on exit, it also runs if another state replaces this one
            // before the shrink finishes.
            _worker.WorkerType = E_PEOPLE_TYPE.E_GREMLIN;
            CLevelController.Instance.GetUnitController().OnWorkersCountChange.Invoke();
        }
    }
}
