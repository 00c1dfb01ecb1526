/*
 * Flies a dragon from a start point to a destination in one coroutine state, then hands it to an
 * empty state. The dragon is placed at the start point first. The take-off and landing animations
 * come before and after a straight-line move. The dragon's type decides whether its boxes appear
 * later or the take-off pauses first.
 */
using System.Collections;
using UnityEngine;

namespace game
{
    public class DragonFlyState : BaseState
    {
        public override System.Type Type => typeof(DragonFlyState);
        
        private readonly Dragon _dragon;
        private Vector3 _startPoint;
        private Vector3 _destinationPoint;

        public DragonFlyState(Dragon dragon, Vector3 startPoint, Vector3 destinationPoint)
        {
            _dragon = dragon;
            _startPoint = startPoint;
            _destinationPoint = destinationPoint;
        }

        public override IEnumerator Tick()
        {
            _dragon.SetCurrentPosition(_startPoint);
                
            _dragon.Animator.Play("start_fly");
            yield return null;

            // Flying dragons show their boxes three seconds later without pausing the flight; others
            // wait one second before moving.
            if (_dragon.Type == Dragon.DragonBehaviorType.FLYING)
            {
                _dragon.ExecAfterDelay(() =>
                {
                    _dragon.BoxesHolder.gameObject.SetActive(true);
                },3);
            }
            else
            {
                yield return new WaitForSeconds(1f);
            }
            
            yield return _dragon.MoveStraightToPoint(_destinationPoint);
        
            _dragon.Animator.Play("stop_fly");
            // Waiting one frame lets the Animator enter the new state. Without it, the loop below
            // would read the progress of the state that was playing before.
            yield return null;
            // normalizedTime reaches 1 at the end of one pass of the landing clip, so the facing
            // change and the state switch wait until that clip has fully played.
            while (_dragon.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
            {
                yield return null;
            }
            _dragon.RotateFace();
            _dragon.StateMachine.SetState(new EmptyState());
        }
    }
}
