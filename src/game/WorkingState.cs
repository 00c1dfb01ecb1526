/*
 * Worker state for doing a task at a target. It stops the worker, turns it toward the target and
 * plays the work animation that the target's current state data gives for this worker type.
 * Leaving the state makes the worker visible.
 */
using Interactable;

namespace game
{
    public class WorkingState : BaseState
    {
        private readonly CWorker _worker;
        private readonly InteractableObject _target;

        public override System.Type Type => typeof(WorkingState);

        public WorkingState(CWorker worker, InteractableObject target)
        {
            _worker = worker;
            _target = target;
        }

        public override void OnStateEnter()
        {
            _worker.StopMoving();
            _worker.SetDirection(_target.transform.position, false);
            // Reads the target's current state data, so the target needs an active state when this
            // state is entered.
            _worker.SetWorkAnimation(_target.CurrentStateData.GetAnimationByWorkerType(_worker.WorkerType));
        }

        public override void OnStateExit()
        {
            _worker.IsVisible = true;
        }
    }
}
