/*
 * Handles the work done on the doe by workers. Whenever the doe's own interactable object enters a
 * new state, the doe is sent back toward its spawn point. When a worker arrives, that worker
 * starts working and the doe turns to attack it.
 */
using Interactable;
using UnityEngine;
using UnityEngine.Events;

namespace game
{
    public class KirenianDoeWorkerController : WorkerController
    {
        private KireneanDoe _doe;
        
        private void Start()
        {
            _doe = GetComponent<KireneanDoe>();
            Self.StatesApi.OnNewCurrentState.AddListener((stateInfo) => _doe.StateMachine.SetState(new KireneanDoeMoveBackState(_doe)));
        }

        protected override void OnWorkerArrived(CWorker worker)
        {
            // Clearing IsWorkTarget and recording the worker happen before the states change and
            // the work coroutine is stored in WorkCoroutine.
            IsWorkTarget = false;
            Workers.Add(worker);
            
            worker.StateMachine.SetState(new WorkingState(worker, Self));
            _doe.StateMachine.SetState(new KireneanDoeAttackedState(_doe, worker));
            WorkCoroutine = StartCoroutine(WorkInProgress());
        }
    }
}
