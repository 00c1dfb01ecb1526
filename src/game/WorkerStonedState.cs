/*
 * Worker state for being turned to stone, frozen or sand, with the constructor picking the
 * matching removal prefab from CLevelController. On enter the worker's task is cancelled, it
 * stops, and its Animator is disabled so the pose freezes. Tick spawns the prefab as a child at
 * the "stoned_pos" transform, and finishing all of its states, or 30 seconds passing, returns the
 * worker to IdleState. Exit re-enables the Animator and removes the interactable.
 */
using System.Collections;
using Interactable;
using UnityEngine;

namespace game
{
    public class WorkerStonedState : BaseState
    {
        /// <summary>
        /// Selects which of the three level prefabs is spawned.
        /// </summary>
        public enum StonedPrefabType{ STONED, FROZEN, SAND };

        private readonly CWorker _worker;
        private InteractableObject _removeStonedInteractable;
        private InteractableObject _stonedPrefab;
        
        public override System.Type Type => typeof(WorkerStonedState);

        public WorkerStonedState(CWorker worker, StonedPrefabType prefabType)
        {
            _worker = worker;

            switch (prefabType)
            {
                case StonedPrefabType.STONED:
                    _stonedPrefab = CLevelController.Instance.StonedInteractablePrefab;
                    break;
                case StonedPrefabType.FROZEN:
                    _stonedPrefab = CLevelController.Instance.FrozenInteractablePrefab;
                    break;
                case StonedPrefabType.SAND:
                    _stonedPrefab = CLevelController.Instance.SandInteractablePrefab;
                    break;
            }
        }

        public override IEnumerator Tick()
        {
            _removeStonedInteractable = Object.Instantiate(_stonedPrefab, _worker.transform);
            // Requires a child named "stoned_pos" under the worker.
            _removeStonedInteractable.transform.position = _worker.transform.Find("stoned_pos").position;
            _removeStonedInteractable.StatesApi.OnAllStatesFinished.AddListener(() => {
                _worker.StateMachine.SetState(new IdleState(_worker));
                return;
            });
            // Timeout used when the interactable is not completed first.
            yield return new WaitForSeconds(30f);
            _worker.StateMachine.SetState(new IdleState(_worker));
        }
        
        public override void OnStateExit()
        {
            _worker.Animator.enabled = true;
            if (_removeStonedInteractable != null)
            {
                // The interaction is cancelled only while the interactable still has an active
                // state.
                if (_removeStonedInteractable.StatesApi.CurrentStateData != null)
                {
                    _removeStonedInteractable.CancelInteraction();
                }
                Object.Destroy(_removeStonedInteractable.gameObject);
            }
        }

        public override void OnStateEnter()
        {
            _worker.TargetObject?.CancelInteraction();
            _worker.StopMoving();
            // Re-enabled in OnStateExit.
            _worker.Animator.enabled = false;
        }
    }
}
