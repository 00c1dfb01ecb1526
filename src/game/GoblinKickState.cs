/*
 * Has a goblin kick a worker away to the goblin base. On entry the worker is parked in
 * WorkerAnimationWaitState. Tick plays "kick", moves the worker to CapturedByGoblinState 40% of
 * the way through the clip, waits for the clip to finish and returns the goblin to its main state.
 * On exit a worker still waiting is set back to idle, which covers a kick cut off before the
 * capture.
 */
using System;
using System.Collections;

namespace game
{
    public class GoblinKickState : BaseState
    {
        private readonly Goblin _goblin;

        private readonly CWorker _worker;
        
        public override Type Type => typeof(GoblinKickState);

        public GoblinKickState(Goblin goblin, CWorker worker)
        {
            _goblin = goblin;
            _worker = worker;
        }
        
        public override IEnumerator Tick()
        {
            GameController.Instance.GetSoundManager().PlayOneShotSound(_goblin.Config.SummonSound);

            _goblin.SetDirection(_worker.transform.position, false);
            _goblin.Animator.Play("kick");
            // Wait one frame so the state info reflects "kick" rather than the state playing
            // before Play.
            yield return null;
            
            // The worker is captured once the kick clip is 0.4 of the way through.
            while (_goblin.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.4f)
            {
                yield return null;
            }
            
            _worker.StateMachine.SetState(new CapturedByGoblinState(_worker, _goblin.GoblinBase));
            
            while (_goblin.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
            {
                yield return null;
            }

            _goblin.GoToMainState();
        }

        public override void OnStateExit()
        {
            // Only a worker that is still waiting is released; one already captured keeps
            // CapturedByGoblinState.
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
