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
        private readonly bool _isDefeated;
        
        public override Type Type => typeof(EnemyMoveBackState);

        public EnemyMoveBackState(CEnemy enemy)
        {
            _enemy = enemy;
            // Made while the machine is still in the state it leaves.
            _isDefeated = enemy.StateMachine.CurrentState?.Type == typeof(EnemyDieState);
        }

        public override IEnumerator Tick()
        {
            yield return _enemy.MoveToPoint(_enemy.SpawnPoint.RoadPoint, false);
            // An enemy reaching this state through EnemyDieState has raised OnDefeated there.
            if (!_isDefeated)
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
