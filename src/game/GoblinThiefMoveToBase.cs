/*
 * Walks a goblin thief back to its StartPoint and then sets GoblinThiefWaitState.
 * GoblinThiefWorkState switches here when the target no longer has anything to work on.
 */
using System;
using System.Collections;

namespace game
{
    public class GoblinThiefMoveToBase : BaseState
    {
        private readonly GoblinThief _goblin;
        
        public override Type Type => typeof(GoblinThiefMoveToBase);

        public GoblinThiefMoveToBase(GoblinThief goblin)
        {
            _goblin = goblin;
        }

        public override IEnumerator Tick()
        {
            yield return _goblin.MoveToPoint(_goblin.StartPoint, true);
            _goblin.StateMachine.SetState(new GoblinThiefWaitState(_goblin));
        }
    }
}
