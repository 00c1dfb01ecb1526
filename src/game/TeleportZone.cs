/*
 * Activate moves every worker within Radius of this object to TeleportationPoint, running one
 * coroutine per worker. Each teleport puts the worker into WorkerAnimationWaitState and spawns two
 * copies of the level's teleport prefab, one at the source and one at the destination, both
 * playing "blast". The worker is moved when the source animation is halfway through and returned
 * to IdleState once it finishes.
 */
using System.Collections;
using game;
using UnityEngine;

namespace game
{
    public class TeleportZone : MonoBehaviour
    {
        [SerializeField] private Transform TeleportationPoint;
        [SerializeField] private SpriteRenderer _radarImage;

        public float Radius = 1.5f;

        private CLevelController _levelController;

        private void Awake()
        {
            _radarImage.gameObject.SetActive(false);
        }

        private void OnValidate()
        {
            if (_radarImage.sprite == null)
                return;
            _radarImage.transform.localScale = new Vector3(2 * Radius / _radarImage.sprite.bounds.size.x, 2 * Radius / _radarImage.sprite.bounds.size.y, 1);
        }

        public void Activate()
        {
            // The level controller is filled on first use because TeleportWorker reads the
            // teleport prefab from it.
            if (_levelController == null)
                _levelController = CLevelController.Instance;
            CLevelController.Instance.GetUnitController().GetWorkersInZone(transform.position, Radius, false).ForEach(w => StartCoroutine(TeleportWorker(w)));
        }
        
        private IEnumerator TeleportWorker(CWorker worker)
        {
            // A worker already waiting on an animation is skipped, so a second activation during a
            // teleport does not start a duplicate.
            if (worker.StateMachine.CurrentState.Type == typeof(WorkerAnimationWaitState))
                yield break;
            
            worker.StateMachine.SetState(new WorkerAnimationWaitState(worker));
            
            var teleportTemplate = _levelController.WorkerTeleportPrefab;

            var teleportFrom = Instantiate(teleportTemplate);
            var teleportTo = Instantiate(teleportTemplate);
                    
            teleportFrom.transform.position = worker.transform.position;
            teleportTo.transform.position = TeleportationPoint.position;

            var animator = teleportFrom.GetComponent<Animator>();
            animator.Play("blast");
            teleportTo.GetComponent<Animator>().Play("blast");

            // normalizedTime counts clip progress, with 1.0 meaning one full play, so 0.5 is the
            // halfway point of the source blast.
            while (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.5f)
            {
                yield return null;
            }
                    
            worker.SetCurrentPosition(TeleportationPoint.position);
                    
            while (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f)
            {
                yield return null;
            }

            worker.StateMachine.SetState(new IdleState(worker));
            
                    
            // Both effect instances are removed together, timed by the source animator alone.
            Destroy(teleportFrom);
            Destroy(teleportTo);
        }
    }
}
