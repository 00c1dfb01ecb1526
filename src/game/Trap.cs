/*
 * A one-shot trap. Each frame until it fires, it looks for workers within ActiveRadius. The first
 * worker returned is put into WorkerTrappedState with TrapInteractable, which is activated at the
 * same moment. After that, Update does nothing.
 */
using Interactable;
using UnityEngine;

namespace game
{
    public class Trap : MonoBehaviour
    {
        public float ActiveRadius = 0.5f;

        [SerializeField] private InteractableObject TrapInteractable;
        [SerializeField] private SpriteRenderer _radarImage;

        private bool _isTrappedTriggered;

        private void OnValidate()
        {
            if (_radarImage?.sprite == null)
                return;
            _radarImage.transform.localScale = new Vector3(2 * ActiveRadius / _radarImage.sprite.bounds.size.x, 2 * ActiveRadius / _radarImage.sprite.bounds.size.y, 1);
        }

        private void Update()
        {
            // Once triggered, the trap stops querying the unit controller every frame.
            if (_isTrappedTriggered)
                return;

            var workers = CLevelController.Instance.GetUnitController()
                .GetWorkersInZone(transform.position, ActiveRadius, true);

            if (workers.Count > 0)
            {
                // Only the first worker in the list is trapped, even when several are in range.
                TriggerTrap(workers[0]);
            }
        }

        private void TriggerTrap(CWorker worker)
        {
            // The flag is set first, so no later frame triggers the trap again.
            _isTrappedTriggered = true;
            TrapInteractable.gameObject.SetActive(true);
            
            worker.StateMachine.SetState(new WorkerTrappedState(worker, TrapInteractable));
        }
    }
}
