/*
 * Walks the pegasus to a target point, waits one extra frame, stops it, turns it toward a given
 * transform and parks it in EmptyState.
 */
using System.Collections;

namespace game
{
    public class UnicornCoachState : BaseState
    {
        private readonly Pegasus _character;
        private readonly Point _targetPoint;
        private readonly UnityEngine.Transform _rotateTo;

        public override System.Type Type => typeof(UnicornCoachState);

        public UnicornCoachState(Pegasus character, Point targetPoint, UnityEngine.Transform rotateTo)
        {
            _character = character;
            _targetPoint = targetPoint;
            _rotateTo = rotateTo;
        }

        public override IEnumerator Tick()
        {
            // Speed is fixed at 4 here, independent of the pegasus's PatrolSpeed and RunSpeed
            // fields.
            _character.Speed = 4f;
            yield return _character.MoveToPoint(_targetPoint, true);
            yield return null;
            _character.StopMoving();
            _character.SetDirection(_rotateTo.position, false);
            _character.StateMachine.SetState(new EmptyState());
        }
    }
}
