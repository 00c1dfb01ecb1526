/*
 * Runs a wolf's loop. The wolf walks to its next patrol waypoint, wrapping around at the end of
 * the list, pauses for 1 to 3 seconds and then hunts: it takes a worker target, follows it, scares
 * it and releases it. After the first hunt that finds a target, a wolf that has a summon prefab
 * and was not itself summoned plays "summon", and its spawn point summons SummonCount more.
 * _hasSummoned lives on the state instance, so this happens once per instance.
 */
using System;
using System.Collections;
using UnityEngine;

namespace game
{
    public class WolfBehaviorState : BaseState
    {
        private static readonly int SummonAction = Animator.StringToHash("summon");

        private readonly Wolf _wolf;
        private CWorker _target;
        private int _patrolIndex;
        private bool _hasSummoned;

        public override Type Type => typeof(WolfBehaviorState);

        public WolfBehaviorState(Wolf wolf)
        {
            _wolf = wolf;
        }

        public override IEnumerator Tick()
        {
            while (true)
            {
                // Wraps the index; for example, with 3 waypoints an index of 3 goes back to 0.
                if (_patrolIndex >= _wolf.PatrolWaypoints.Count)
                {
                    _patrolIndex = 0;
                }

                yield return _wolf.MoveToPoint(_wolf.PatrolWaypoints[_patrolIndex], false);
                _patrolIndex++;

                _wolf.StopMoving();

                // The random offset gives a pause of between 1 and 3 seconds.
                var patrolTime = 2f + UnityEngine.Random.Range(-1f, 1f);
                yield return new WaitForSeconds(patrolTime);

                yield return HuntForWorkers();
            }
        }

        private IEnumerator HuntForWorkers()
        {
            _target = _wolf.GetWorkerTarget();

            if (_target == null)
            {
                // Without a target, the loop goes straight back to patrolling.
                yield break;
            }

            yield return _wolf.FollowTarget(_target);

            _wolf.StopMoving();
            _target.ScareMe();
            // Released right after the scare. Exit releases it again in case the hunt is cut
            // short.
            _wolf.ReleaseWorkerTarget(_target);

            if (_wolf.SummonPrefab != null && !_wolf.IsSummoned && !_hasSummoned)
            {
                _hasSummoned = true;
                yield return Summon();
            }
        }

        private IEnumerator Summon()
        {
            _wolf.Animator.Play(SummonAction);
            // Waits one frame so the state info refers to the summon clip.
            yield return null;
            while (_wolf.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
            {
                yield return null;
            }

            _wolf.SpawnPoint.Summon(_wolf.SummonPrefab, _wolf.SummonCount);
        }

        public override void OnStateEnter()
        {
            _wolf.StopMoving();
        }

        public override void OnStateExit()
        {
            // _target may be null here, or already released by HuntForWorkers.
            _wolf.ReleaseWorkerTarget(_target);
        }
    }
}
