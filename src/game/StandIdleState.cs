/*
 * Leaves a character standing still: on entry it forces the idle animation and turns the model to
 * face front, and Tick only yields once.
 */
using System;
using System.Collections;

namespace game
{
    public class StandIdleState : BaseState
    {
        public override Type Type => typeof(StandIdleState);
        
        private readonly CMovingCharacter _movingCharacter;

        public StandIdleState(CMovingCharacter movingCharacter)
        {
            _movingCharacter = movingCharacter;
        }

        public override IEnumerator Tick()
        {
            yield return null;
        }

        public override void OnStateEnter()
        {
            _movingCharacter.StopMoving();
            _movingCharacter.RotateFace();
        }
    }
}
