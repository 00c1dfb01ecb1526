/*
 * Drives a boar in an endless loop. It claims a field target from the boar, walks toward the
 * target's place position (stopping one waypoint short, as MoveToPoint does by default), attacks
 * it and switches it to "blocked". With no target it wanders to a random free waypoint instead.
 * Each cycle ends with a three-second pause. The claimed target is kept in a field so OnStateExit
 * can release it if the state is left mid-cycle.
 */
using System;
using UnityEngine;
using System.Collections;
using Interactable;

namespace game
{
    public class BoarBehaviorState : BaseState
    {
        public override Type Type => typeof(BoarBehaviorState);

        private readonly Boar _boar;

        private InteractableObject _target;
        private int _patrolIndex;

        public BoarBehaviorState(Boar boar)
        {
            _boar = boar;
        }

        public override IEnumerator Tick()
        {
            while (true)
            {
                _target = _boar.SetFieldTarget();
                if (_target != null)
                {
                    yield return _boar.MoveToPoint(_target.PlacePos);
                    _boar.StopMoving();
                    _target.CancelInteraction();
                    _boar.SetDirection(_target.transform.position);
                    _boar.Animator.Play("attack");
                    // One frame passes after the attack animation starts before the target is
                    // blocked and released.
                    yield return null;
                    _target.StatesApi.SetStateByName("blocked");
                    _boar.ReleaseFieldTarget(_target);
                    yield return new WaitForSeconds(3f);
                }
                else
                {
                    yield return _boar.MoveToPoint(CWaypoints.Instance.GetRandomFreePoint(_boar.CurrentRoadPoint, true));
                    _boar.StopMoving();
                    yield return new WaitForSeconds(3f);
                }
            }
        }

        public override void OnStateExit()
        {
            _boar.ReleaseFieldTarget(_target);
        }
    }
}
