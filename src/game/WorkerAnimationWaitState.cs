/*
 * Worker state that parks the worker standing in place. It cancels the task, unregisters the
 * worker from the unit controller, stops it and plays "stand". It does not override Tick, so only
 * an outside SetState ends it, and exit re-registers the worker.
 */
namespace game
{
    public class WorkerAnimationWaitState : BaseState
    {
        private readonly CWorker _worker;
        public override System.Type Type => typeof(WorkerAnimationWaitState);


        public WorkerAnimationWaitState(CWorker worker)
        {
            _worker = worker;
        }
        
        public override void OnStateEnter()
        {
            _worker.TargetObject?.CancelInteraction();
            CLevelController.Instance.GetUnitController().UnregisterWorker(_worker);
            _worker.StopMoving();
            _worker.Animator.Play("stand");
        }

        public override void OnStateExit()
        {
            CLevelController.Instance.GetUnitController().RegisterWorker(_worker);
        }
    }
}
