/*
 * Default worker state after a task ends, deciding what the worker does next. On enter it checks
 * the road home for danger and registers the worker with the unit controller. It then redirects to
 * carrying a bag or resting at home, or else stays idle, with heroes and dogs also polling for
 * enemies to fight. Tick makes farmers wander to a free waypoint and rest, sends other workers to
 * their idle point, and then walks everyone home. A road-danger listener stays attached while the
 * state is active, so a newly blocked road switches to BlockedState.
 */
using System.Collections;
using UnityEngine;

namespace game
{
    public class IdleState : BaseState
    {
        private static int Rest = Animator.StringToHash("rest");

        private readonly CWorker _worker;
        private Coroutine _checkForEnemyCoroutine;
        
        public override System.Type Type => typeof(IdleState);

        public IdleState(CWorker worker)
        {
            _worker = worker;
        }

        public override IEnumerator Tick()
        {
            if (_worker.WorkerType == E_PEOPLE_TYPE.E_FARMER)
            {
                // With no free point the farmer skips the rest and heads straight home.
                var freePoint = CWaypoints.Instance.GetRandomFreePoint(_worker.CurrentRoadPoint);
                if (freePoint != null)
                {
                    yield return _worker.MoveToPoint(freePoint, true);
                    _worker.StopMoving();
                    _worker.RotateFace();
                    // The int overload excludes 3, so this plays "rest1" or "rest2".
                    _worker.Animator.Play($"rest{Random.Range(1, 3)}");
                    yield return new WaitForSeconds(Random.Range(3f, 5f));
                }
            }
            else
            {
                yield return _worker.MoveToPoint(_worker.StayIdlePoint, false);
                _worker.StopMoving();
                _worker.RotateFace();
                _worker.Animator.Play(CMovingCharacter.Idle);
                yield return new WaitForSeconds(_worker.IdleWaitTime);
            }

            yield return _worker.MoveToPoint(_worker.HomePoint, false);
            _worker.StateMachine.SetState(new HomeIdleState(_worker));
        }
        
        public override void OnStateEnter()
        {
            _worker.Speed = _worker.IdleMoveSpeed;
            // Subscribed before the early returns, so every path leaves a listener for OnStateExit
            // to remove.
            CLevelController.Instance.OnRoadDangerChange.AddListener(CheckForRoadBlock);
            if (CWaypoints.Instance.GetRoadDangerousPoint(_worker.CurrentRoadPoint, _worker.HomePoint) != null)
            {
                _worker.StateMachine.SetState(new BlockedState(_worker));
                return;
            }

            CLevelController.Instance.GetUnitController().RegisterWorker(_worker);

            // The scared flag is read and cleared here, so only the first idle after a scare sends
            // the bag to the base drop point.
            bool useBaseDropPoint = _worker.WasScaredRecently;
            _worker.WasScaredRecently = false;

            if (_worker.Bag != null)
            {
                _worker.StateMachine.SetState(new MoveWithBagState(_worker, useBaseDropPoint));
                return;
            }

            // Already at home, so no walk is needed.
            if (_worker.CurrentRoadPoint == _worker.HomePoint)
            {
                _worker.StateMachine.SetState(new HomeIdleState(_worker));
                return;
            }
            
            if (_worker.WorkerType == E_PEOPLE_TYPE.E_HERO || _worker.WorkerType == E_PEOPLE_TYPE.E_DOG)
            {
                // Kept so OnStateExit can stop the polling.
                _checkForEnemyCoroutine = _worker.StartCoroutine(CheckForNearbyEnemy());
            }
        }

        public override void OnStateExit()
        {
            _worker.Speed = _worker.RunSpeed;
            CLevelController.Instance.OnRoadDangerChange.RemoveListener(CheckForRoadBlock);

            if (_checkForEnemyCoroutine != null)
            {
                _worker.StopCoroutine(_checkForEnemyCoroutine);
            }
        }
        
        private void CheckForRoadBlock()
        {
            if (CWaypoints.Instance.GetRoadDangerousPoint(_worker.CurrentRoadPoint, _worker.HomePoint) != null)
            {
                _worker.StateMachine.SetState(new BlockedState(_worker));
            }
        }

        private IEnumerator CheckForNearbyEnemy()
        {
            var uc = CLevelController.Instance.GetUnitController();
            while (true)
            {
                // The search radius is half the collider's width. The first enemy found that this
                // worker type may target, that can be targeted and that is not immune starts a
                // fight.
                var enemy = uc
                    .GetEnemiesInAZone(_worker.transform.position, _worker.Collider.bounds.extents.x)
                    .Find(e => e.Config.CanBeTargetedBy == _worker.WorkerType &&
                               e.CanBeTarget() &&
                               !e.Config.IsImmuneToDamage);
                if (enemy != null)
                {
                    _worker.StateMachine.SetState(new FightingState(_worker, enemy));
                    yield break;
                }

                // Checks once per frame until an enemy is found or the state exits.
                yield return null;
            }
        }
    }
}
