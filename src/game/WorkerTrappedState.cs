/*
 * Worker state for a worker caught in a trap interactable. On enter the worker stops, stands,
 * loses its collider, leaves the unit controller's registry and is snapped to the trap's place
 * position. Tick waits a frame, listens for the trap's states all finishing to switch to
 * AwakeAnimationState, then keeps running every frame. Exit restores the collider, detaches the
 * listener and re-registers the worker.
 */
using System.Collections;
using Interactable;
using UnityEngine;
using UnityEngine.Events;

namespace game
{
    public class WorkerTrappedState : BaseState
    {
        public static int IsStunned = Animator.StringToHash("Stun");

        private readonly CWorker _worker;
        private readonly InteractableObject _trapInteractable;
        private UnityAction _onTrapFinished;
        
        public override System.Type Type => typeof(WorkerTrappedState);

        public WorkerTrappedState(CWorker worker, InteractableObject trapInteractable)
        {
            _worker = worker;
            _trapInteractable = trapInteractable;
        }

        public override IEnumerator Tick()
        {
            // The subscription is delayed by one frame after entering.
            yield return null;

            // Kept so that leaving the state removes it from the trap.
            _onTrapFinished = () => {
                _worker.StateMachine.SetState(new AwakeAnimationState(_worker));
                return;
            };
            _trapInteractable.StatesApi.OnAllStatesFinished.AddListener(_onTrapFinished);
            
            // Tick never ends on its own; only the trap finishing or another SetState leaves the
            // state.
            while (true)
            {
                yield return null;
            }
        }

        public override void OnStateEnter()
        {
            _worker.TargetObject?.CancelInteraction();
            _worker.StopMoving();
            _worker.Animator.Play("stand");
            // The collider is off while trapped, and OnStateExit turns it back on.
            _worker.Collider.enabled = false;
            CLevelController.Instance.GetUnitController().UnregisterWorker(_worker);
            _worker.SetCurrentPosition(_trapInteractable.PlacePos.Position);
        }
        
        public override void OnStateExit()
        {
            _worker.Collider.enabled = true;
            _trapInteractable.StatesApi.OnAllStatesFinished.RemoveListener(_onTrapFinished);
            CLevelController.Instance.GetUnitController().RegisterWorker(_worker);
        }
    }
}
