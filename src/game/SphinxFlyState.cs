/*
 * Flies a sphinx straight to a target point. The take-off clip plays to its end before the move,
 * the landing clip plays to its end after it, and then the sphinx faces forward and stands idle.
 * During the flight, its danger weight is 0 and mouse interaction is blocked. Exiting restores a
 * weight of 1 and interaction, whether the flight finished or was replaced.
 */
using System.Collections;
using Interactable;
using System;
using UnityEngine;

namespace game
{
    public class SphinxFlyState : BaseState
    {
        public override System.Type Type => typeof(SphinxFlyState);
        
        private readonly Sphinx _sphinx;
        private readonly Point _targetPoint;
        

        public SphinxFlyState(Sphinx sphinx, Point targetPoint)
        {
            _sphinx = sphinx;
            _targetPoint = targetPoint;
        }

        public override IEnumerator Tick()
        {
            _sphinx.Animator.Play("start_fly");
            // One frame lets the Animator enter the take-off state. Without it, the wait below
            // would read the clip that was playing before.
            yield return null;
            while (_sphinx.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
            {
                yield return null;
            }
            
            yield return _sphinx.MoveStraightToPoint(_targetPoint);
        
            _sphinx.Animator.Play("stop_fly");
            yield return null;
            // Waiting for the landing clip to reach normalizedTime 1 keeps the sphinx from turning
            // or going idle while it is still landing.
            while (_sphinx.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
            {
                yield return null;
            }
            _sphinx.RotateFace();
            _sphinx.StateMachine.SetState(new StandIdleState(_sphinx));
        }
        
        public override void OnStateExit()
        {
            _sphinx.InteractableObject.DangerWeight = 1;
            _sphinx.InteractableObject.MouseEvents.IsInteractionDisabled = false;
        }

        public override void OnStateEnter()
        {
            _sphinx.InteractableObject.DangerWeight = 0;
            _sphinx.InteractableObject.MouseEvents.IsInteractionDisabled = true;
        }
    }
}
