/*
 * Drives a succubus with two coroutines. Tick wanders between random free points until at least
 * one worker is charmed. CharmCoroutine, started on entry, checks every frame for a visible worker
 * that can be scared and switches to SuccubusCastCharm. That state adds the worker and calls
 * GoToMainState. Once CharmedWorkers is non-empty, Tick walks back to the spawn point, wakes each
 * charmed worker and dies.
 */
using System;
using System.Collections;
using UnityEngine;

namespace game
{
    public class SuccubusBehaviorState : BaseState
    {
        private readonly Succubus _succubus;
        private int _patrolIndex;
        private Interactable.InteractableObject _target;
        private Coroutine _charmCoroutine;

        public override Type Type => typeof(SuccubusBehaviorState);

        public SuccubusBehaviorState(Succubus succubus)
        {
            _succubus = succubus;
        }

        public override IEnumerator Tick()
        {
            // wander around until any worker is charmed
            while (_succubus.CharmedWorkers.Count == 0)
            {
                // Each wandering leg finishes before the charmed count is checked again.
                yield return _succubus.MoveToPoint(CWaypoints.Instance.GetRandomFreePoint(_succubus.CurrentRoadPoint, true), true);
            }

            // return to spawn point
            yield return _succubus.MoveToPoint(_succubus.SpawnPoint.RoadPoint, true);
            
            // Every charmed worker is woken before the succubus dies.
            _succubus.CharmedWorkers.ForEach(w => w.StateMachine.SetState(new AwakeAnimationState(w)));
            
            _succubus.StateMachine.SetState(new EnemyDieState(_succubus));
        }
        
        public override void OnStateEnter()
        {
            _charmCoroutine = _succubus.StartCoroutine(CharmCoroutine());
        }

        public override void OnStateExit()
        {
            if (_charmCoroutine != null)
            {
                // Stops the watcher so that it cannot switch states after this state has ended.
                _succubus.StopCoroutine(_charmCoroutine);
            }
        }

        private IEnumerator CharmCoroutine()
        {
            // cast charm spell as soon as a worker is visible
            while (true)
            {
                var workerVisibleTarget = _succubus.GetVisibleWorkers().Find(w => w.CanBeScared());

                if (workerVisibleTarget != null)
                {
                    _succubus.StateMachine.SetState(new SuccubusCastCharm(_succubus, workerVisibleTarget));
                    yield break;
                }
                
                yield return null;
            }
        }
    }
}
