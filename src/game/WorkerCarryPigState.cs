/*
 * Worker state that brings a pig home. On enter the pig's own state machine is emptied and the pig
 * walks to the worker's home at the worker's run speed, in parallel with the worker. When the
 * worker arrives it switches to HomeIdleState. The pig is then stopped and turned, and its
 * interactable's manual time state is activated.
 */
using System.Collections;
using UnityEngine;

namespace game
{
    public class WorkerCarryPigState : BaseState
    {
        private readonly Pig _pig;
        private readonly CWorker _worker;
        
        public override System.Type Type => typeof(WorkerCarryPigState);

        public WorkerCarryPigState(CWorker worker, Pig pig)
        {
            _pig = pig;
            _worker = worker;
        }
        
        public override IEnumerator Tick()
        {
            yield return _worker.MoveToPoint(_worker.HomePoint, true);
            _worker.StateMachine.SetState(new HomeIdleState(_worker));
            _pig.StopMoving();
            _pig.RotateFace();
            _pig.InteractableObject.ActivateManualTimeState();
        }

        public override void OnStateEnter()
        {
            _pig.StateMachine.SetState(new EmptyState());
            _pig.Speed = _worker.RunSpeed;
            _pig.StartCoroutine(_pig.MoveToPoint(_worker.HomePoint, true));
        }
    }
}
