/*
 * Plays an enemy's attack at a worker and scares the worker partway through. On entry the worker
 * is held in WorkerAnimationWaitState. At 40 percent of the animation it is moved to EmptyState
 * and scared, and when the animation ends the enemy returns to its main state.
 */
using System;
using System.Collections;
using UnityEngine;

namespace game
{
    public class EnemyAnimatedScareState : BaseState
    {
        public override Type Type => typeof(EnemyAnimatedScareState);
        
        private readonly CEnemy _enemy;
        private readonly CWorker _worker;

        public EnemyAnimatedScareState(CEnemy enemy, CWorker worker)
        {
            _enemy = enemy;
            _worker = worker;
        }

        public override IEnumerator Tick()
        {
            GameController.Instance.GetSoundManager().PlayOneShotSound(_enemy.Config.SummonSound);
            
            _enemy.SetDirection(_worker.transform.position);
            _enemy.Animator.Play("attack");
            while (_enemy.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.4f) yield return null;
            // The wait state blocks scaring, so the worker is moved out of it first for ScareMe to
            // succeed.
            _worker.StateMachine.SetState(new EmptyState());
            _worker.ScareMe();
            while (_enemy.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1) yield return null;
            
            _enemy.GoToMainState();
        }

        public override void OnStateExit()
        {
            // If this state ends before the scare, the worker is released back to idle.
            if (_worker.StateMachine.CurrentState.Type == typeof(WorkerAnimationWaitState))
            {
                _worker.StateMachine.SetState(new IdleState(_worker));
            }
        }

        public override void OnStateEnter()
        {
            _worker.StateMachine.SetState(new WorkerAnimationWaitState(_worker));
        }
    }
}
