/*
 * Moves a worker to an alarm point and then returns it to idle. On entry it cancels whatever
 * interaction the worker was targeting, and Tick waits on the worker's movement coroutine before
 * switching to IdleState.
 */
using System.Collections;
using UnityEngine;

namespace game
{
    public class AlarmBellState : BaseState
    {
        private readonly CWorker _worker;
        private readonly Point _point;

        public override System.Type Type => typeof(AlarmBellState);

        public AlarmBellState(CWorker worker, Point alarmPoint)
        {
            _worker = worker;
            _point = alarmPoint;
        }

        public override IEnumerator Tick()
        {
            yield return _worker.MoveToPoint(_point, true);
            _worker.StateMachine.SetState(new IdleState(_worker));
        }

        public override void OnStateEnter()
        {
            _worker.TargetObject?.CancelInteraction();
        }
    }
}
