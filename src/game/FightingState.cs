/*
 * Makes a worker fight an enemy until the enemy is defeated or the state is replaced. Entry
 * requires a FightingWeapon on the worker. It then faces the enemy, starts the attack animation
 * and tells the enemy to fight back. Tick deals the weapon's damage once per AttackCooldown. The
 * enemy's OnDefeated event sends the worker to IdleState, and exit unhooks that event and returns
 * a surviving enemy to its main state.
 */
using System.Collections;
using UnityEngine;

namespace game
{
    public class FightingState : BaseState
    {
        private readonly CWorker _worker;
        private readonly CEnemy _enemy;
        private readonly FightingWeapon _weapon;

        private float _timePassed;

        public override System.Type Type => typeof(FightingState);

        public FightingState(CWorker worker, CEnemy enemy)
        {
            _worker = worker;
            _enemy = enemy;
            _weapon = worker.GetComponent<FightingWeapon>();
        }

        public override IEnumerator Tick()
        {
            while (true)
            {
                _timePassed += Time.deltaTime;

                // Damage lands only after a full cooldown, not on the first frame. For example,
                // with a 1-second cooldown at 60 fps the first hit comes about 60 frames in. The
                // timer then restarts from zero, which drops any leftover fraction of a frame.
                if (_timePassed >= _weapon.AttackCooldown)
                {
                    _enemy.DealDamage(_weapon.GetDamage());
                    _timePassed = 0;
                }

                yield return null;
            }
        }

        public override void OnStateEnter()
        {
            // Without a weapon the worker falls back to IdleState before any subscription,
            // animation or enemy call.
            if (_weapon == null)
            {
                Debug.LogError($"{_worker.gameObject}: Missing weapon component");
                _worker.StateMachine.SetState(new IdleState(_worker));
                return;
            }

            _enemy.OnDefeated.AddListener(OnEnemyDefeated);

            _worker.StopMoving();
            _worker.SetDirection(_enemy.transform.position);
            _worker.SetWorkAnimation("attack");

            _enemy.FightWith(_worker);
        }

        public override void OnStateExit()
        {
            _enemy.OnDefeated.RemoveListener(OnEnemyDefeated);

            _worker.Animator.Play(CMovingCharacter.Idle);
            _worker.TargetEnemy = null;

            // An enemy that is still alive when the fight ends is sent back to its main state.
            if (_enemy.CurrentHp > 0)
            {
                _enemy.GoToMainState();
            }
        }

        private void OnEnemyDefeated(CEnemy enemy)
        {
            _worker.StateMachine.SetState(new IdleState(_worker));

            // The skeleton award counts only kills made by a hero-type worker.
            if (_worker.WorkerType == E_PEOPLE_TYPE.E_HERO && _enemy.Config.Type == EnemyType.SKELETON)
            {
                GameController.Instance.GetAwardsController().AddAwardCollectableProgress(AwardCollectableType.KILL_X_SKELETONS_HERO, 1);
            }
        }
    }
}
