/*
 * Holds a goblin or a goblin thief in a standoff with the hero who reached it. Both stop, face
 * each other and play "attack" for the enemy's DetentionTime. Afterwards a goblin returns to its
 * main state, while a thief flees through GoblinThiefPanicState. Exactly one of the two enemy
 * fields is set, depending on which constructor ran, and every exit puts the hero in IdleState.
 */
using System;
using System.Collections;
using UnityEngine;

namespace game
{
    public class GoblinDetainedState : BaseState
    {
        private readonly Goblin _goblin;
        private readonly GoblinThief _goblinThief;
        private readonly CWorker _hero;
        
        public override Type Type => typeof(GoblinDetainedState);

        public GoblinDetainedState(Goblin goblin, CWorker hero)
        {
            _goblin = goblin;
            _hero = hero;
        }
        
        public GoblinDetainedState(GoblinThief goblinThief, CWorker hero)
        {
            _goblinThief = goblinThief;
            _hero = hero;
        }

        public override IEnumerator Tick()
        {
            // Picks whichever enemy field the constructor filled, so the shared steps work for
            // both kinds.
            CEnemy enemy;
            
            if (_goblin != null)
            {
                enemy = _goblin;
            }
            else
            {
                enemy = _goblinThief;
            }
            
            enemy.StopMoving();
            _hero.StopMoving();

            yield return null;

            enemy.SetDirection(_hero.transform.position, false);
            enemy.Animator.Play("attack");
            _hero.SetDirection(enemy.transform.position, false);
            _hero.Animator.Play("attack");

            // Seconds of the standoff, for example 10 for either type with default values.
            var detentionTime = _goblin != null ? _goblin.DetentionTime : _goblinThief.DetentionTime;
            
            yield return new WaitForSeconds(detentionTime);

            if (_goblin != null)
            {
                _goblin.GoToMainState();
            }
            else
            {
                _goblinThief.StateMachine.SetState(new GoblinThiefPanicState(_goblinThief));
            }
        }
        
        /// <summary>
        /// Runs on any exit, including one that interrupts the standoff early, so the hero never
        /// stays in the attack pose set in Tick.
        /// </summary>
        public override void OnStateExit()
        {
            _hero.StateMachine.SetState(new IdleState(_hero));
        }
    }
}
