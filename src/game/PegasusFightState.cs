/*
 * Sends the pegasus after an enemy. It runs to the enemy, faces it and starts the fight on both
 * sides, then deals weapon damage once per attack cooldown. The state never ends on its own: the
 * enemy's defeat event, subscribed on entry and removed on exit, returns the pegasus to patrol.
 */
using System.Collections;
using UnityEngine;

namespace game
{
    public class PegasusFightState : BaseState
    {
        public override System.Type Type => typeof(PegasusFightState);

        private readonly Pegasus _pegasus;
        private readonly CEnemy _enemy;
        private readonly FightingWeapon _weapon;
        private float _timePassed;

        public PegasusFightState(Pegasus pegasus, CEnemy enemy)
        {
            _pegasus = pegasus;
            _enemy = enemy;
            _weapon = _pegasus.GetComponent<FightingWeapon>();
        }
        
        public override IEnumerator Tick()
        {
            _pegasus.GetComponent<AudioSource>()?.Play();
            
            _pegasus.Speed = _pegasus.RunSpeed;
            yield return _pegasus.FollowTarget(_enemy);
            _pegasus.StopMoving();
            _pegasus.SetDirection(_enemy.transform.position, false);
            _pegasus.Animator.Play("attack");
            // The fight starts on the enemy's side only after the pegasus has caught up and
            // stopped.
            _enemy.FightWith(_pegasus);

            while (true)
            {
                // Frame times add up until they reach the cooldown. With a 1.5 second cooldown at
                // 60 frames per second, a hit lands about every 90 frames, and the first hit comes
                // one full cooldown after arrival.
                _timePassed += Time.deltaTime;

                if (_timePassed >= _weapon.AttackCooldown)
                {
                    _enemy.DealDamage(_weapon.GetDamage());
                    // Resetting to 0 drops any time past the cooldown, so hits can drift slightly
                    // later than an exact rate.
                    _timePassed = 0;
                }
                
                yield return null;
            }
        }

        public override void OnStateEnter()
        {
            _enemy.OnDefeated.AddListener(OnEnemyDefeated);
        }

        public override void OnStateExit()
        {
            _enemy.OnDefeated.RemoveListener(OnEnemyDefeated);
        }

        private void OnEnemyDefeated(CEnemy enemy)
        {
            _pegasus.StateMachine.SetState(new PegasusPatrolState(_pegasus));
        }
    }
}
