/*
 * Walks a sheep into a paddock and then hands it to the paddock state. The paddock is marked
 * WouldBeOccupied for exactly as long as this state is current; the exit handler clears the mark
 * whether the sheep arrived or was interrupted. Mouse interaction is blocked from the start of the
 * walk until arrival.
 */
using System.Collections;
using UnityEngine;

namespace game
{
    public class SheepMoveToPaddockState : BaseState
    {
        public override System.Type Type => typeof(SheepMoveToPaddockState);

        private readonly Sheep _sheep;
        private readonly SheepPaddock _sheepPaddock;

        public SheepMoveToPaddockState(Sheep sheep, SheepPaddock sheepPaddock)
        {
            _sheep = sheep;
            _sheepPaddock = sheepPaddock;
        }

        public override IEnumerator Tick()
        {
            _sheep.InteractableObject.MouseEvents.IsInteractionDisabled = true;
            // The one-second wait happens after interaction is blocked and before the sheep starts
            // moving.
            yield return new WaitForSeconds(1f);

            yield return _sheep.MoveToPoint(_sheepPaddock.Position, true);
            _sheep.InteractableObject.MouseEvents.IsInteractionDisabled = false;
            _sheep.StateMachine.SetState(new SheepPaddockState(_sheep, _sheepPaddock));
        }

        public override void OnStateExit()
        {
            _sheepPaddock.WouldBeOccupied = false;
        }

        public override void OnStateEnter()
        {
            _sheepPaddock.WouldBeOccupied = true;
        }
    }
}
