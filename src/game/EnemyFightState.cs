/*
 * Puts an enemy into its attack pose against a character. Everything happens once on entry: the
 * enemy stops, turns toward the character's position at that moment and plays "attack". It
 * overrides no Tick.
 */
using System;
using UnityEngine;

namespace game
{
    public class EnemyFightState : BaseState
    {
        private static readonly int AttackAction = Animator.StringToHash("attack");

        private CEnemy _enemy;
        private CMovingCharacter _character;

        public override Type Type => typeof(EnemyFightState);

        public EnemyFightState(CEnemy enemy, CMovingCharacter character)
        {
            _enemy = enemy;
            _character = character;
        }

        public override void OnStateEnter()
        {
            _enemy.StopMoving();
            _enemy.SetDirection(_character.transform.position, false);
            _enemy.Animator.Play(AttackAction);
        }
    }
}
