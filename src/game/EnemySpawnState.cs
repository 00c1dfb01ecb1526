/*
 * Brings a newly spawned enemy into play. On entry it joins the active-enemy list and its summon
 * sound plays. Tick plays the "awake" clip when the animator has one, raising the spawn-animation
 * start and finish events around it, and then sends the enemy to its main state. Without that clip
 * the enemy goes straight to its main state and neither event fires.
 */
using System;
using System.Collections;
using UnityEngine;

namespace game
{
    public class EnemySpawnState : BaseState
    {
        private static readonly int SpawnAction = Animator.StringToHash("awake");

        private CEnemy _enemy;
        
        public override Type Type => typeof(EnemySpawnState);

        public EnemySpawnState(CEnemy enemy)
        {
            _enemy = enemy;
        }

        public override IEnumerator Tick()
        {
            if (_enemy.Animator.HasState(0, SpawnAction))
            {
                _enemy.Config.OnSpawnAnimationStarted.Invoke();
                _enemy.Animator.Play(SpawnAction);
                // Waits one frame so the state info refers to the awake clip.
                yield return null;
                while (_enemy.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
                {
                    yield return null;
                }
                _enemy.Config.OnSpawnAnimationFinished.Invoke();
            }

            _enemy.GoToMainState();
        }

        public override void OnStateEnter()
        {
            CLevelController.Instance.GetUnitController().AddActiveEnemy(_enemy);
            GameController.Instance.GetSoundManager().PlayOneShotSound(_enemy.Config.SummonSound);
        }
    }
}
