using System;
using System.Collections;

namespace game
{
    /// <summary>
    /// Walks the enemy back to its spawn road point, counts it as defeated, then returns it to the
    /// pool.
    /// </summary>
    public class EnemyMoveBackState : BaseState
    {
        private readonly CEnemy _enemy;
        
        public override Type Type => typeof(EnemyMoveBackState);

        public EnemyMoveBackState(CEnemy enemy)
        {
            _enemy = enemy;
        }

        public override IEnumerator Tick()
        {
            yield return _enemy.MoveToPoint(_enemy.SpawnPoint.RoadPoint, false);
            // OnDefeated is also invoked here, so an enemy reaching this state through
            // EnemyDieState raises it twice.
            _enemy.OnDefeated.Invoke(_enemy);
            _enemy.SpawnPoint.PutEnemyBackToPool(_enemy);
        }

        public override void OnStateEnter()
        {
            // Fixed retreat speed; OnStateExit restores the configured speed.
            _enemy.Speed = 4f;
        }

        public override void OnStateExit()
        {
            _enemy.ResetSpeed();
        }
    }
}
