/*
 * Patrols the pegasus at patrol speed. A fed pegasus walks once to its first waypoint, stops and
 * faces forward. Otherwise, it walks back and forth along its waypoints without end. The index and
 * direction are stored on the pegasus rather than in the state, so after eating or fighting, the
 * patrol resumes where it left off.
 */
using System.Collections;
using UnityEngine;

namespace game
{
    public class PegasusPatrolState : BaseState
    {
        public override System.Type Type => typeof(PegasusPatrolState);

        private readonly Pegasus _pegasus;

        public PegasusPatrolState(Pegasus pegasus)
        {
            _pegasus = pegasus;
        }
        
        public override IEnumerator Tick()
        {
            if (_pegasus.IsFeeded)
            {
                yield return _pegasus.MoveToPoint(_pegasus.MoveWaypoints[0], true);
                _pegasus.StopMoving();
                _pegasus.RotateFace();
                yield break;
            }
            while (true)
            {
                yield return _pegasus.MoveToPoint(_pegasus.MoveWaypoints[_pegasus.CurrentMoveIndex], true);

                if (_pegasus.InverseMoveDirection)
                {
                    _pegasus.CurrentMoveIndex--;
                }
                else
                {
                    _pegasus.CurrentMoveIndex++;
                }

                // With 4 waypoints, moving forward from 0 visits 0, 1, 2 and 3. Reaching index 3,
                // which is Count - 1, flips the direction, so it walks back through 2 and 1 to 0.
                // Reaching 0 flips it forward again.
                if (_pegasus.CurrentMoveIndex == 0 ||
                    _pegasus.CurrentMoveIndex >= _pegasus.MoveWaypoints.Count - 1)
                {
                    _pegasus.InverseMoveDirection = !_pegasus.InverseMoveDirection;
                }
            }
        }

        public override void OnStateEnter()
        {
            _pegasus.Speed = _pegasus.PatrolSpeed;
        }
    }
}
