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
                // Flying dragons use a fixed model rotation as the base for direction turns.
                StartRotation = Quaternion.Euler(0, -90, 35.7f);

                // Flies from just past the lower-left corner of the view to just past the
                // upper-right one, so it enters and leaves off screen.
                var yPos = Camera.main.ViewportToWorldPoint(new Vector3(-0.1f, -0.1f));

                var xPos = Camera.main.ViewportToWorldPoint(new Vector3(1.1f, 1.1f));

                StateMachine.SetState(new DragonFlyState(this, yPos, xPos));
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

            var yPos = transform.position;

            var xPos = Camera.main.ViewportToWorldPoint(new Vector3(1.1f, 1.1f));

            StateMachine.SetState(new DragonFlyState(this, yPos, xPos));
        }

        /// <summary>
        /// Waits two seconds for the wake-up animation before flying off from where it stands.
        /// </summary>
        private IEnumerator WakeUpCoroutine()
        {
            Animator.SetTrigger("WakeUp");

            yield return new WaitForSeconds(2.0f);
            
            FlyState();
        }
    }
}
