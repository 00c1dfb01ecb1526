/*
 * Walks a character to one waypoint, after an optional delay, and then hands it to StandIdleState.
 * The walk uses MoveToPoint's default, so it stops one waypoint short of the target.
 */
using System;
using System.Collections;
using UnityEngine;

namespace game
{
    public class MoveToPointState : BaseState
    {
        public override Type Type => typeof(MoveToPointState);

        private readonly CMovingCharacter _movingCharacter;
        private readonly Point _targetPoint;
        private float _delay;

        public MoveToPointState(CMovingCharacter movingCharacter, Point targetPoint, float delay = 0f)
        {
            _movingCharacter = movingCharacter;
            _targetPoint = targetPoint;
            _delay = delay;
        }

        public override IEnumerator Tick()
        {
            if (_delay > 0) yield return new WaitForSeconds(_delay);

            yield return _movingCharacter.MoveToPoint(_targetPoint);
            _movingCharacter.StateMachine.SetState(new StandIdleState(_movingCharacter));
        }
    }
}
