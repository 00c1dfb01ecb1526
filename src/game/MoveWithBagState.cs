/*
 * Worker state that carries the worker's bag to a drop point, hands the resources over, clears the
 * bag and returns to IdleState. Right after a scare the base drop point is used instead of the one
 * chosen for the bag's contents. While the state is active, a danger on the road from the worker's
 * position to its home switches it to BlockedState.
 */
using System.Collections;
using UnityEngine;

namespace game
{
    public class MoveWithBagState : BaseState
    {
        private readonly CUnitController _unitController;
        private readonly CWorker _worker;

        private bool _useBaseDropPoint;
        
        public override System.Type Type => typeof(MoveWithBagState);

        public MoveWithBagState(CWorker worker, bool useBaseDropPoint = false)
        {
            _worker = worker;
            _useBaseDropPoint = useBaseDropPoint;
            _unitController = CLevelController.Instance.GetUnitController();
        }
        
        public override IEnumerator Tick()
        {
            // Chosen when Tick starts, not at construction.
            var dropPoint = _useBaseDropPoint ? _unitController.BaseResourceDropPoint : _unitController.GetResourceDropPoint(_worker.Bag);
            
            yield return _worker.MoveToPoint(dropPoint.Point, true);

            dropPoint.DropResources(_worker.Bag);
            // Cleared before returning to idle, so IdleState does not start another delivery.
            _worker.Bag = null;
            
            _worker.StopMoving();
            // One frame passes before the switch to IdleState.
            yield return null;
            _worker.StateMachine.SetState(new IdleState(_worker));
        }

        public override void OnStateEnter()
        {
            _worker.Speed = _worker.RunSpeed;
            CLevelController.Instance.OnRoadDangerChange.AddListener(CheckForRoadBlock);
        }

        public override void OnStateExit()
        {
            CLevelController.Instance.OnRoadDangerChange.RemoveListener(CheckForRoadBlock);
        }
        
        private void CheckForRoadBlock()
        {
            if (CWaypoints.Instance.GetRoadDangerousPoint(_worker.CurrentRoadPoint, _worker.HomePoint) != null)
            {
                _worker.StateMachine.SetState(new BlockedState(_worker));
            }
        }
    }
}
