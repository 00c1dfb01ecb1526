/*
 * Has a goblin thief work a target the way a worker would. On entry, a target with no state or a
 * time state sends the thief back to base; otherwise the target's mouse interaction is blocked.
 * Tick faces the target, plays the worker animation for its state, drives the transition from zero
 * to finished over WorkTime seconds, sets IsBag and carries the loot back to StartPoint before
 * waiting again. Exit clears IsBag and restores the target's interaction if it still qualifies.
 */
using System;
using System.Collections;
using UnityEngine;

namespace game
{
    public class GoblinThiefWorkState : BaseState
    {
        private readonly GoblinThief _goblin;
        private readonly Interactable.InteractableObject _target;

        public override Type Type => typeof(GoblinThiefWorkState);

        public GoblinThiefWorkState(GoblinThief goblin, Interactable.InteractableObject target)
        {
            _goblin = goblin;
            _target = target;
        }

        public override IEnumerator Tick()
        {
            _goblin.StopMoving();
            yield return null;

            _goblin.SetDirection(_target.transform.position, true);
            yield return null;

            _goblin.Animator.Play(_target.CurrentStateData.GetAnimationByWorkerType(E_PEOPLE_TYPE.E_WORKER));

            var transition = _target.CurrentStateData.Transition;
            // Progress left over from earlier work is dropped, so the thief always spends the full
            // WorkTime.
            if (transition.Progress > 0f)
            {
                transition.ResetProgress();
            }

            var workTime = _target.CurrentStateData.WorkTime;

            do
            {
                // Each frame adds deltaTime / workTime of normalized progress. For example, a
                // workTime of 4 at 0.02 s per frame adds 0.005, so the work takes about 200
                // frames. The do-while takes at least one step.
                transition.AddNormalizedProgress(Time.deltaTime / workTime);
                yield return null;
            } while (!transition.Finished);

            _goblin.Animator.SetBool("IsBag", true);

            // The target is reopened right after the theft, before the walk home.
            if (_target.CurrentStateData != null && !_target.CurrentStateData.IsTimeState())
            {
                _target.MouseEvents.IsInteractionDisabled = false;
            }

            yield return _goblin.MoveToPoint(_goblin.StartPoint, true);
            _goblin.StateMachine.SetState(new GoblinThiefWaitState(_goblin));
        }

        public override void OnStateEnter()
        {
            if (_target.CurrentStateData == null || _target.CurrentStateData.IsTimeState())
            {
                _goblin.StateMachine.SetState(new GoblinThiefMoveToBase(_goblin));
                return;
            }

            // Players cannot interact with the target while the thief works it.
            _target.MouseEvents.IsInteractionDisabled = true;
        }

        public override void OnStateExit()
        {
            _goblin.Animator.SetBool("IsBag", false);
            
            if (_target.CurrentStateData != null && !_target.CurrentStateData.IsTimeState())
            {
                _target.MouseEvents.IsInteractionDisabled = false;
            }
        }
    }
}
