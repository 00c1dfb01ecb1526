/*
 * Enemy that goes back to ShroomBehaviorState whenever GoToMainState is called.
 */
using Interactable;

namespace game
{
    public class Shroom : CEnemy
    {
        public override void GoToMainState()
        {
            StateMachine.SetState(new ShroomBehaviorState(this));
        }
    }
}
