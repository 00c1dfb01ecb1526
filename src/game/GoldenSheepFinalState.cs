/*
 * Ends the golden sheep's run. It bleats, waits for that clip to finish, walks to the unit
 * controller's door point and then switches to the invisible, disabled state. While the sheep is
 * leaving, entering the state sets its danger weight to 0 and blocks mouse interaction. No exit
 * handler restores either value.
 */
using Interactable;
using System;
using System.Collections;
using UnityEngine;

namespace game
{
    public class GoldenSheepFinalState : BaseState
    {
        public override System.Type Type => typeof(GoldenSheepFinalState);

        private readonly GoldenSheep _sheep;
        private readonly Point _targetPoint;

        public GoldenSheepFinalState(GoldenSheep sheep) => _sheep = sheep;

        public override IEnumerator Tick()
        {
            _sheep.Animator.Play("bleat");
            yield return null;
            while (_sheep.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
            {
                yield return null;
            }

            yield return _sheep.MoveToPoint(CLevelController.Instance.GetUnitController().DoorPoint, true);
            _sheep.StateMachine.SetState(new InvisibleDisabledState(_sheep));
        }

        public override void OnStateEnter()
        {
            _sheep.InteractableObject.DangerWeight = 0;
            _sheep.InteractableObject.MouseEvents.IsInteractionDisabled = true;
        }
    }
}
