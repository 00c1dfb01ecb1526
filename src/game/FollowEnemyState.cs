/*
 * Runs a worker toward an enemy and notifies the enemy on arrival. Entry sets run speed, plays the
 * attack-order sound and subscribes to OnDefeated, so the chase ends in IdleState if the enemy is
 * defeated first. Exit unsubscribes.
 */
using System.Collections;
using UnityEngine;

namespace game
{
    public class FollowEnemyState : BaseState
    {
        private readonly CWorker _worker;
        private readonly CEnemy _enemy;

        public override System.Type Type => typeof(FollowEnemyState);

        public FollowEnemyState(CWorker worker, CEnemy enemy)
        {
            _worker = worker;
            _enemy = enemy;
        }

        public override IEnumerator Tick()
        {
            yield return _worker.FollowTarget(_enemy);
            // Reached only after FollowTarget has finished.
            _enemy.ReachedByHero(_worker);
        }

        public override void OnStateEnter()
        {
            _enemy.OnDefeated.AddListener(OnDefeated);
            _worker.Speed = _worker.RunSpeed;
            GameController.Instance.GetSoundManager().PlayOneShotSound(_worker.AttackOrderReceiveSound);
        }

        public override void OnStateExit()
        {
            _enemy.OnDefeated.RemoveListener(OnDefeated);
        }

        private void OnDefeated(CEnemy enemy)
        {
            _worker.StateMachine.SetState(new IdleState(_worker));
        }
    }
}
