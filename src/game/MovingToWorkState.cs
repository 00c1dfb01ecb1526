/*
 * Worker state that brings the worker to an InteractableObject and tells the object when the
 * worker arrives. A target that is itself a moving character is followed, while a fixed target is
 * walked to at its PlacePos. A road-danger listener is attached only for fixed targets; it cancels
 * the interaction when the path to PlacePos turns dangerous, and OnStateExit detaches it.
 */
using System.Collections;
using Interactable;
using UnityEngine;

namespace game
{
    public class MovingToWorkState : BaseState
    {
        private readonly CWorker _worker;
        private readonly InteractableObject _target;

        public override System.Type Type => typeof(MovingToWorkState);

        public MovingToWorkState(CWorker worker, InteractableObject target)
        {
            _worker = worker;
            _target = target;
        }

        public override IEnumerator Tick()
        {
            // A moving target is followed because its position changes during the walk.
            if (_target.GetComponent<CMovingCharacter>() != null)
            {
                yield return _worker.FollowTarget(_target.GetComponent<CMovingCharacter>());
            }
            else
            {
                CLevelController.Instance.OnRoadDangerChange.AddListener(OnRoadDangerChange);
                yield return _worker.MoveToPoint(_target.PlacePos, true);
            }
            
            // Reached once the follow or move coroutine completes.
            _target.OnWorkerArrived(_worker);
        }

        public override void OnStateEnter()
        {
            _worker.Speed = _worker.RunSpeed;
            if (_worker.OrderReceivedSound != null)
            {
                GameController.Instance.GetSoundManager().PlayOneShotSound(_worker.OrderReceivedSound);
            }
        }
        
        public override void OnStateExit()
        {
            CLevelController.Instance.OnRoadDangerChange.RemoveListener(OnRoadDangerChange);
        }
        
        private void OnRoadDangerChange()
        {
            // Unity's overloaded equality also treats destroyed objects as null here.
            if (_worker == null || _target == null)
            {
                return;
            }
            
            if (CWaypoints.Instance.GetRoadDangerousPoint(_worker.CurrentRoadPoint, _target.PlacePos) != null)
            {
                // The state is not changed directly here; the target's CancelInteraction is called
                // instead.
                _target.CancelInteraction();
            }
        }
    }
}
