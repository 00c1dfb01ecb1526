/*
 * Has a scorpion stun a worker. On entry the worker is parked in WorkerAnimationWaitState. Tick
 * faces the worker, plays "attack" to its end, moves the worker to StunnedState with the
 * scorpion's StunPrefab and returns the scorpion to its main state. If the state ends while the
 * worker is still waiting, exit sets the worker idle.
 */
using System;
using System.Collections;

namespace game
{
    public class ScorpionStunWorkerState : BaseState
    {
        private readonly Scorpion _scorpion;
        
        private readonly CWorker _worker;
        
        public override Type Type => typeof(ScorpionStunWorkerState);

        public ScorpionStunWorkerState(Scorpion scorpion, CWorker worker)
        {
            _scorpion = scorpion;
            _worker = worker;
        }

        public override IEnumerator Tick()
        {
            _scorpion.SetDirection(_worker.transform.position, false);
            _scorpion.Animator.Play("attack");
            
            // Waits one frame so the state info below describes the attack clip.
            yield return null;
            
            while (_scorpion.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
            {
                yield return null;
            }

            // Applied only after the whole attack clip has played.
            _worker.StateMachine.SetState(new StunnedState(_worker, _scorpion.StunPrefab));
            
            _scorpion.GoToMainState();
        }

        public override void OnStateExit()
        {
            // A stunned worker keeps its state; only a worker left waiting by an interrupted
            // attack is released.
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
