/*
 * Holds a worker whose route home is blocked by a dangerous road. On entry the worker stops and is
 * unregistered from the unit controller. Types other than E_WORKER and E_GREMLIN are then
 * teleported home. Those two types instead wait with a bubble shown and listen for road-danger
 * changes. Each change re-checks the route from the worker's current road point to home, and once
 * it is clear the worker moves to AwakeAnimationState. OnStateExit undoes the entry: it removes
 * the listener, registers the worker again and hides the bubble.
 */
using System.Collections;
using UnityEngine;

namespace game
{
    public class BlockedState : BaseState
    {
        private CWaypoints _waypoints;
        private readonly CWorker _worker;
        private CLevelController _levelController;

        public override System.Type Type => typeof(BlockedState);

        /// <summary>
        /// Looks up the waypoint singleton lazily on first use rather than in the constructor.
        /// </summary>
        private CWaypoints Waypoints => _waypoints ?? (_waypoints = CWaypoints.Instance);

        public BlockedState(CWorker worker)
        {
            _worker = worker;
            _levelController = CLevelController.Instance;
        }

        private void CheckIfStillBlocked()
        {
            // Ignores danger changes for a missing or inactive worker.
            if (_worker == null || !_worker.gameObject.activeSelf)
            {
                return;
            }
            // A null dangerous point is taken to mean the route home is passable again.
            if (Waypoints.GetRoadDangerousPoint(_worker.CurrentRoadPoint, _worker.HomePoint, false) == null)
            {
                _worker.StateMachine.SetState(new AwakeAnimationState(_worker));
            }
        }

        public override void OnStateEnter()
        {
            _worker.StopMoving();
            _levelController.GetUnitController().UnregisterWorker(_worker);
            if (_worker.WorkerType != E_PEOPLE_TYPE.E_WORKER && _worker.WorkerType != E_PEOPLE_TYPE.E_GREMLIN)
            {
                _worker.StartCoroutine(TeleportHome());
            }
            else
            {
                // Only the waiting types subscribe. The teleporting types return to idle on their
                // own.
                _levelController.OnRoadDangerChange.AddListener(CheckIfStillBlocked);
                _worker.SetDirection(_worker.transform.position - CommonIncludes.PlaneForwardDirection, false);
                _worker.transform.Find("worker_bubble")?.gameObject.SetActive(true);
            }
        }

        public override void OnStateExit()
        {
            _levelController.OnRoadDangerChange.RemoveListener(CheckIfStillBlocked);
            _levelController.GetUnitController().RegisterWorker(_worker);
            _worker.transform.Find("worker_bubble")?.gameObject.SetActive(false);
        }

        /// <summary>
        /// Spawns a blast effect both at the worker and at its idle point. The worker is moved when
        /// the source blast reaches its midpoint, the state switches to IdleState when that blast
        /// ends, and both effect objects are destroyed afterwards. All timing follows the source
        /// effect's animator only.
        /// </summary>
        private IEnumerator TeleportHome()
        {
            var workerTeleportPrefab = _levelController.WorkerTeleportPrefab;
            var teleportFrom = Object.Instantiate(workerTeleportPrefab);
            var teleportTo = Object.Instantiate(workerTeleportPrefab);
            teleportFrom.transform.position = _worker.transform.position;
            teleportTo.transform.position = _worker.StayIdlePoint.Position;
            var fromAnim = teleportFrom.GetComponent<Animator>();
            fromAnim.Play("blast");
            teleportTo.GetComponent<Animator>().Play("blast");
            // wait for middle of blast to teleport
            while (fromAnim.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.5f)
            {
                yield return null;
            }
            // Moves the worker at normalizedTime 0.5, so the jump happens halfway through the
            // blast.
            _worker.SetCurrentPosition(_worker.StayIdlePoint.Position);
            // wait for end of animation
            while (fromAnim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
            {
                yield return null;
            }
            _worker.StateMachine.SetState(new IdleState(_worker));
            Object.Destroy(teleportFrom);
            Object.Destroy(teleportTo);
        }
    }
}
