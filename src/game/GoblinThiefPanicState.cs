/*
 * Sends a detained goblin thief fleeing home. While it runs to StartPoint, its speed is raised by
 * 2 and the IsScared animator flag is set. It then clears the flag and waits again.
 */
using System;
using System.Collections;

namespace game
{
    public class GoblinThiefPanicState : BaseState
    {
        private readonly GoblinThief _goblin;

        public override Type Type => typeof(GoblinThiefPanicState);

        public GoblinThiefPanicState(GoblinThief goblin)
        {
            _goblin = goblin;
        }

        public override IEnumerator Tick()
        {
            _goblin.Animator.SetBool("IsScared", true);
            yield return _goblin.MoveToPoint(_goblin.StartPoint, true);
            // Only reached once the run home has completed.
            _goblin.Animator.SetBool("IsScared", false);
            _goblin.StateMachine.SetState(new GoblinThiefWaitState(_goblin));
        }

        public override void OnStateEnter()
        {
            // Exit subtracts the same amount, so the net change is zero; for example, 3 becomes 5
            // and then 3 again.
            _goblin.Speed += 2f;
        }

        public override void OnStateExit()
        {
            _goblin.Speed -= 2f;
        }
    }
}
