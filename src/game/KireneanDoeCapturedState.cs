/*
 * Sends the captured doe walking to the door point. On arrival, it marks the PUMPKIN_COACH award
 * as completed and puts the doe into the invisible, disabled state.
 */
using Interactable;
using System.Collections;
using UnityEngine;

namespace game
{
    public class KireneanDoeCapturedState : BaseState
    {
        public override System.Type Type => typeof(KireneanDoeCapturedState);

        private readonly KireneanDoe _doe;

        public KireneanDoeCapturedState(KireneanDoe doe) => _doe = doe;

        public override IEnumerator Tick()
        {
            yield return _doe.MoveToPoint(CLevelController.Instance.GetUnitController().DoorPoint, true);
            GameController.Instance.GetAwardsController().SetAwardCompleted(AwardType.PUMPKIN_COACH);
            _doe.StateMachine.SetState(new InvisibleDisabledState(_doe));
        }
    }
}
