/*
 * Worker state for being stunned. On enter it cancels the task, stops the worker, fires the stun
 * animation trigger and unregisters the worker from the unit controller. Tick attaches a removal
 * interactable to the worker, and finishing all of its states, or 30 seconds passing, returns the
 * worker to IdleState. Exit re-registers the worker and removes the interactable.
 */
using System.Collections;
using Interactable;
using UnityEngine;

namespace game
{
    public class StunnedState : BaseState
    {
        public static int IsStunned = Animator.StringToHash("Stun");

        private readonly CWorker _worker;
        private InteractableObject _removeStunInteractable;
        private InteractableObject _removeStunInteractablePrefab;
        private CUnitController _unitController;
        
        public override System.Type Type => typeof(StunnedState);

        public StunnedState(CWorker worker, InteractableObject stunPrefab)
        {
            _worker = worker;
            _unitController = CUnitController.Instance;
            _removeStunInteractablePrefab = stunPrefab;
        }

        public override IEnumerator Tick()
        {
            // Spawned as a child so it moves with the worker.
            _removeStunInteractable = Object.Instantiate(_removeStunInteractablePrefab, _worker.transform);
            _removeStunInteractable.StatesApi.OnAllStatesFinished.AddListener(() => {
                _worker.StateMachine.SetState(new IdleState(_worker));
                return;
            });
            
            // Fallback timeout for when the interactable is not completed.
            yield return new WaitForSeconds(30f);
            _worker.StateMachine.SetState(new IdleState(_worker));
        }
        
        public override void OnStateExit()
        {
            _unitController.RegisterWorker(_worker);
            // Null when the state exits before Tick has spawned it, or after the object was
            // destroyed.
            if (_removeStunInteractable != null)
            {
                _removeStunInteractable.CancelInteraction();
                Object.Destroy(_removeStunInteractable.gameObject);
            }
        }

        public override void OnStateEnter()
        {
            _worker.TargetObject?.CancelInteraction();
            _worker.StopMoving();
            _worker.Animator.SetTrigger(IsStunned);
            _unitController.UnregisterWorker(_worker);
        }
    }
}
