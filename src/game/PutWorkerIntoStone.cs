/*
 * Has a spirit turn a worker to stone. On entry the worker is parked in WorkerAnimationWaitState.
 * Tick faces the worker, plays "attack" to its end, moves the worker to WorkerStonedState with the
 * spirit's AbilityPrefabType and returns the spirit to its main state. If the state ends while the
 * worker is still waiting, exit sets the worker idle.
 */
using System;
using System.Collections;

namespace game
{
    public class PutWorkerIntoStone : BaseState
    {
        private readonly Spirit _spirit;
        
        private readonly CWorker _worker;
        
        public override Type Type => typeof(PutWorkerIntoStone);

        public PutWorkerIntoStone(Spirit spirit, CWorker worker)
        {
            _spirit = spirit;
            _worker = worker;
        }

        public override IEnumerator Tick()
        {
            _spirit.SetDirection(_worker.transform.position, false);
            _spirit.Animator.Play("attack");
            
            // Waits one frame so the state info below describes the attack clip.
            yield return null;
            
            while (_spirit.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
            {
                yield return null;
            }

            // Applied only after the whole attack clip has played.
            _worker.StateMachine.SetState(new WorkerStonedState(_worker, _spirit.AbilityPrefabType));
            
            _spirit.GoToMainState();
        }

        public override void OnStateExit()
        {
            // A worker already stoned keeps that state; only a worker left waiting by an
            // interrupted attack is released.
            if (_worker.StateMachine.CurrentState.Type == typeof(WorkerAnimationWaitState))
            {
                _worker.StateMachine.SetState(new IdleState(_worker));
            }
        }

        public override void OnStateEnter()
        {
            _worker.StateMachine.SetState(new WorkerAnimationWaitState(_worker));
        }
    }
}
