/*
 * Runs one feeding visit of the doe. The doe appears at the spawn position of the current config
 * and walks to the road point nearest its wait position. It holds there while the road to the
 * target field has a dangerous point, then walks onto the field, locks it and starts eating. If
 * the doe is driven off after locking the field, the exit handler unlocks the field and sets it to
 * the "blocked" state.
 */
using Interactable;
using System;
using System.Collections;
using UnityEngine;

namespace game
{
    public class KireneanDoeMainState : BaseState
    {
        public override System.Type Type => typeof(KireneanDoeMainState);

        private readonly KireneanDoe _doe;
        private readonly KireneanDoePointConfig _config;
        private CWaypoints _waypoints;

        public KireneanDoeMainState(KireneanDoe doe)
        {
            _doe = doe;
            // The config is read once, here, so CurrentPointIndex must already point at the wanted
            // entry before this state is created.
            _config = _doe.PointsConfig[_doe.CurrentPointIndex];
            _waypoints = CWaypoints.Instance;
        }

        public override IEnumerator Tick()
        {
            _doe.SetCurrentPosition(_config.TargetSpawnPosition.position);
            yield return null;
            
            yield return _doe.MoveToPoint(_waypoints.GetNearPoint(_config.TargetWaitPosition.position), true);

            // Stopping and turning happen once, before polling starts. When the road is already
            // clear, the doe goes on without stopping.
            if (_waypoints.GetRoadDangerousPoint(_doe.CurrentRoadPoint, _config.TargetField.PlacePos, false) != null)
            {
                _doe.StopMoving();
                _doe.RotateFace();
            }
            
            // The road is re-checked once per second, so the doe can start moving up to a second
            // after the danger is gone.
            while (_waypoints.GetRoadDangerousPoint(_doe.CurrentRoadPoint, _config.TargetField.PlacePos, false) != null)
            {
                yield return new WaitForSeconds(1);
            }
            
            yield return null;
            yield return _doe.MoveToPoint(_config.TargetField.PlacePos, true);
            _doe.SetDirection(_config.TargetField.transform.position, false);
            // The field's current interaction is cancelled, then the field is disabled and locked,
            // so the player can't use it while the doe eats.
            _config.TargetField.CancelInteraction();
            _config.TargetField.MouseEvents.IsInteractionDisabled = true;
            _config.TargetField.MouseEvents.InteractionLock = true;
            _doe.Animator.Play("eat");
        }

        public override void OnStateExit()
        {
            // The lock is set only at the end of Tick. So the field is changed only if the doe
            // actually reached it, not if it was driven off on the way.
            if (_config.TargetField.MouseEvents.InteractionLock)
            {
                _config.TargetField.MouseEvents.InteractionLock = false;
                _config.TargetField.MouseEvents.IsInteractionDisabled = false;
                _config.TargetField.StatesApi.SetStateByName("blocked");
            }
        }
    }
}
