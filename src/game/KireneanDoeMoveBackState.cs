using Interactable;
using System.Collections;
using UnityEngine;

namespace game
{
    /// <summary>
    /// Doe retreats to its spawn, then starts the main state on the next config point.
    /// </summary>
    public class KireneanDoeMoveBackState : BaseState
    {
        public override System.Type Type => typeof(KireneanDoeMoveBackState);

        private readonly KireneanDoe _doe;
        private readonly KireneanDoePointConfig _config;

        public KireneanDoeMoveBackState(KireneanDoe doe)
        {
            _doe = doe;
            _config = _doe.PointsConfig[_doe.CurrentPointIndex];
        }

        public override IEnumerator Tick()
        {
            yield return _doe.MoveToPoint(CWaypoints.Instance.GetNearPoint(_config.TargetSpawnPosition.position), true);
            // The index moves on only after arrival, so the next main state reads the next config;
            // after the last one it starts again from the first.
            _doe.CurrentPointIndex = (_doe.CurrentPointIndex + 1) % _doe.PointsConfig.Count;
            _doe.StateMachine.SetState(new KireneanDoeMainState(_doe));
        }

        public override void OnStateEnter()
        {
            // Input is locked while retreating, so a new capture cannot start mid-retreat.
            _doe.InteractableObject.MouseEvents.IsInteractionDisabled = true;
            _doe.InteractableObject.MouseEvents.InteractionLock = true;
        }

        public override void OnStateExit()
        {
            _doe.InteractableObject.MouseEvents.InteractionLock = false;
            _doe.InteractableObject.MouseEvents.IsInteractionDisabled = false;
        }
    }
}
