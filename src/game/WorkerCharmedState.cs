/*
 * Worker state for a worker charmed by a Succubus. The worker leaves the unit controller's
 * registry, plays "captivated" and follows the succubus at the succubus's speed. Defeating the
 * succubus moves the worker to AwakeAnimationState. Leaving the state drops the defeat listener
 * and re-registers the worker.
 */
using System.Collections;
using System;

namespace game
{
    public class WorkerCharmedState : BaseState
    {
        private readonly CWorker _worker;
        private readonly Succubus _succubus;

        public override Type Type => typeof(WorkerCharmedState);

        public WorkerCharmedState(CWorker worker, Succubus succubus)
        {
            _worker = worker;
            _succubus = succubus;
        }
        
        public override IEnumerator Tick()
        {
            // One frame passes before the speed and animation are applied.
            yield return null;
            _worker.Speed = _succubus.Speed;
            _worker.Animator.Play("captivated");
            yield return _worker.FollowTargetAtDistance(_succubus, true);
        }

        public override void OnStateExit()
        {
            // Removed on exit so a later defeat no longer changes this worker's state.
            _succubus.OnDefeated.RemoveListener(OnDefeated);
            CLevelController.Instance.GetUnitController().RegisterWorker(_worker);
        }
        
        public override void OnStateEnter()
        {
            _succubus.OnDefeated.AddListener(OnDefeated);
            CLevelController.Instance.GetUnitController().UnregisterWorker(_worker);
        }

        private void OnDefeated(CEnemy enemy)
        {
            _worker.StateMachine.SetState(new AwakeAnimationState(_worker));
        }
    }
}
