/*
 * Starts a dragon in one of three inspector-chosen modes: flying across the screen, sleeping in a
 * cage, or idle. The caged and idle modes are parked in EmptyState. A caged dragon leaves only
 * through WakeUp, which plays the wake animation, waits two seconds and then flies off from where
 * it is.
 */
using System.Collections;
using UnityEngine;

namespace game
{
    public class Dragon : CMovingCharacter
    {
        public enum DragonBehaviorType
        {
            FLYING, CAGED, IDLE
        }

        public DragonBehaviorType Type;

        public GameObject BoxesHolder;
        
        private void Start()
        {
            if (Type == DragonBehaviorType.FLYING)
            {
                // Fixed facing for flight; SetDirection composes headings on top of it.
                StartRotation = Quaternion.Euler(0, -90, 35.7f);

                // Viewport coordinates just outside the screen, bottom-left to top-right, so the
                // flight starts and ends off camera.
                var startPoint = Camera.main.ViewportToWorldPoint(new Vector3(-0.1f, -0.1f));

                var destinationPoint = Camera.main.ViewportToWorldPoint(new Vector3(1.1f, 1.1f));

                StateMachine.SetState(new DragonFlyState(this, startPoint, destinationPoint));
            }
            else if (Type == DragonBehaviorType.CAGED)
            {                
                StateMachine.SetState(new EmptyState());
                
                Animator.Play("sleep");
            }
            else if (Type == DragonBehaviorType.IDLE)
            {
                StateMachine.SetState(new EmptyState());
            }
        }

        public void WakeUp()
        {
            StartCoroutine(WakeUpCoroutine());
        }

        public void FlyState()
        {
            StartRotation = Quaternion.Euler(0, -90, 35.7f);

            var startPoint = transform.position;

            var destinationPoint = Camera.main.ViewportToWorldPoint(new Vector3(1.1f, 1.1f));

            StateMachine.SetState(new DragonFlyState(this, startPoint, destinationPoint));
        }

        private IEnumerator WakeUpCoroutine()
        {
            Animator.SetTrigger("WakeUp");

            yield return new WaitForSeconds(2.0f);
            
            FlyState();
        }
    }
}
