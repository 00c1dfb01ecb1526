/*
 * Walks the golden sheep one leg of its route. It bleats first, then moves to the target point,
 * stops, faces forward and goes back to standing idle. Entering the state sets the danger weight
 * to 0 and blocks mouse interaction. Exiting sets the weight back to 1 and unblocks interaction,
 * so the sheep can only be interacted with between legs.
 */
using Interactable;
using System;
using System.Collections;
using UnityEngine;

namespace game
{
    public class GoldenSheepMoveState : BaseState
    {
        public override System.Type Type => typeof(GoldenSheepMoveState);

        private readonly GoldenSheep _sheep;
        private readonly Point _targetPoint;

        public GoldenSheepMoveState(GoldenSheep sheep, Point targetPoint)
        {
            _sheep = sheep;
            _targetPoint = targetPoint;
        }

        public override IEnumerator Tick()
        {
            _sheep.Animator.Play("bleat");
            yield return null;
            while (_sheep.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
            {
                yield return null;
            }

            // With a null target, the sheep walks to the door point and hides itself instead. The
            // coroutine then ends without changing state, so the exit handler runs only when other
            // code changes the state.
            if (_targetPoint != null)
            {
                yield return _sheep.MoveToPoint(_targetPoint, true);
                yield return null;
                _sheep.StopMoving();
                yield return null;
                _sheep.RotateFace();
                yield return null;
                _sheep.StateMachine.SetState(new StandIdleState(_sheep));
                yield break;
            }
            
            yield return _sheep.MoveToPoint(CLevelController.Instance.GetUnitController().DoorPoint, true);
            _sheep.IsVisible = false;
        }

        public override void OnStateExit()
        {
            _sheep.InteractableObject.DangerWeight = 1;
            _sheep.InteractableObject.MouseEvents.IsInteractionDisabled = false;
        }

        public override void OnStateEnter()
        {
            _sheep.InteractableObject.DangerWeight = 0;
            _sheep.InteractableObject.MouseEvents.IsInteractionDisabled = true;
        }
    }
}
