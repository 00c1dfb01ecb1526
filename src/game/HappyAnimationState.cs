/*
 * Worker state that turns the worker and plays its "happy" animation. If the worker's Animator has
 * no such state on its base layer, it hands over to IdleState instead. It does not override Tick,
 * so it lasts until other code sets a new state.
 */
using UnityEngine;

namespace game
{
    public class HappyAnimationState : BaseState
    {
        private static readonly int Happy = Animator.StringToHash("happy");
        private CWorker Worker;
        
        public override System.Type Type => typeof(HappyAnimationState);

        public HappyAnimationState(CWorker worker)
        {
            Worker = worker;
        }

        public override void OnStateEnter()
        {
            Worker.SetDirection(Worker.transform.position - CommonIncludes.PlaneForwardDirection, false);
            if (!Worker.Animator.HasState(0, Happy))
            {
                Worker.StateMachine.SetState(new IdleState(Worker));
                return;
            }
            Worker.Animator.Play(Happy);
        }
    }
}
