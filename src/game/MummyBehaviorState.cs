/*
 * Runs a mummy's main loop. Each pass asks the mummy for a building target; with one, the mummy
 * walks to the building's resources drop point and switches to MummyBuildingState. Without one, it
 * wanders to a random free road point and tries again.
 */
using System;
using System.Collections;
using UnityEngine;

namespace game
{
    public class MummyBehaviorState : BaseState
    {
        private readonly Mummy _mummy;
        private YankeeBuilding _targetBuilding;
        private CLevelController _levelController;
        
        public override Type Type => typeof(MummyBehaviorState);

        public MummyBehaviorState(Mummy mummy)
        {
            _mummy = mummy;
            _levelController = CLevelController.Instance;
        }

        public override IEnumerator Tick()
        {
            while (true)
            {
                // Reassigned on every pass, so it is null whenever the last lookup found nothing.
                _targetBuilding = _mummy.SetBuildingTarget();

                if (_targetBuilding != null)
                {
                    yield return _mummy.MoveToPoint(_targetBuilding.ResourcesDropPoint.Point, true);
                    _mummy.StateMachine.SetState(new MummyBuildingState(_mummy, _targetBuilding));
                    yield break;
                }

                yield return _mummy.MoveToPoint(CWaypoints.Instance.GetRandomFreePoint(_mummy.CurrentRoadPoint, true), true);
                _mummy.StopMoving();
                // Pauses one frame between wandering legs.
                yield return null;
            }
        }

        public override void OnStateExit()
        {
            // Also called when no target was found, in which case _targetBuilding is null.
            _mummy.ReleaseBuildingTarget(_targetBuilding);
        }
    }
}
