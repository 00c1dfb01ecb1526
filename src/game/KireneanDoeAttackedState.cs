/*
 * Makes the doe stop, turn toward the worker that reached it and play the attack animation.
 * Nothing else runs in this state; it lasts until other code sets a new one.
 */
using Interactable;
using UnityEngine;

namespace game
{
    public class KireneanDoeAttackedState : BaseState
    {
        public override System.Type Type => typeof(KireneanDoeAttackedState);

        private readonly KireneanDoe _doe;
        private readonly CWorker _worker;

        public KireneanDoeAttackedState(KireneanDoe doe, CWorker worker)
        {
            _doe = doe;
            _worker = worker;
        }
        
        public override void OnStateEnter()
        {
            _doe.StopMoving();
            _doe.SetDirection(_worker.transform.position, false);
            _doe.Animator.Play("attack");
        }
    }
}
