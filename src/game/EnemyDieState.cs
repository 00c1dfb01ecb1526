/*
 * Runs an enemy's death. On entry the enemy stops, its defeat sound plays, it leaves the
 * active-enemy list and kill-award progress is credited. The Tick coroutine then raises the defeat
 * and death-animation events and waits, either for a fixed time by enemy type or for a "die" clip
 * to play through. It then returns the enemy to its spawn point's pool. An enemy that fits none of
 * those cases is handed to EnemyMoveBackState instead.
 */
using System;
using System.Collections;
using UnityEngine;

namespace game
{
    public class EnemyDieState : BaseState
    {
        /// <summary>
        /// One hash serves both to check that the animator has a "die" state and to play it.
        /// </summary>
        private static readonly int DieAction = Animator.StringToHash("die");

        private CEnemy _enemy;
        private GameController _gc;

        public override Type Type => typeof(EnemyDieState);

        public EnemyDieState(CEnemy enemy)
        {
            _enemy = enemy;
        }

        public override IEnumerator Tick()
        {
            // EnemyMoveBackState checks whether it was entered from this state so that OnDefeated
            // is not raised a second time.
            _enemy.OnDefeated.Invoke(_enemy);

            _enemy.Config.OnDeathAnimationStarted.Invoke();

            if (_enemy.Config.Type == EnemyType.SKELETON)
            {
                // Skeletons use a fixed two-second wait and never look at the animator.
                yield return new WaitForSeconds(2f);

                _enemy.SpawnPoint.PutEnemyBackToPool(_enemy);
            }
            else if (_enemy.Config.Type == EnemyType.MUMMY || _enemy.Config.Type == EnemyType.EVIL_SCROLL)
            {
                yield return new WaitForSeconds(1f);
                _enemy.SpawnPoint.PutEnemyBackToPool(_enemy);
            }
            else if (_enemy.Animator.HasState(0, DieAction))
            {
                _enemy.Animator.Play(DieAction);
                // Waits one frame so the state info below describes the "die" clip rather than the
                // clip playing before Play.
                yield return null;
                // A normalizedTime of 1 marks one full play of the clip.
                while (_enemy.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
                {
                    yield return null;
                }

                _enemy.SpawnPoint.PutEnemyBackToPool(_enemy);
            }
            else
            {
                // Constructed while the machine is still in this state, so EnemyMoveBackState
                // records the defeat and will not raise OnDefeated again.
                _enemy.StateMachine.SetState(new EnemyMoveBackState(_enemy));
            }

            _enemy.Config.OnDeathAnimationFinished.Invoke();
        }

        public override void OnStateEnter()
        {
            _enemy.StopMoving();
            
            // Cached here because ApplyCollectableAward, called below, reads _gc.
            _gc = GameController.Instance;
            _gc.GetSoundManager().PlayOneShotSound(_enemy.Config.DefeatSound);
            
            CLevelController.Instance.GetUnitController().RemoveActiveEnemy(_enemy);

            ApplyCollectableAward();
        }

        private void ApplyCollectableAward()
        {
            var awd = _gc.GetAwardsController();
            // Each kill adds 1. WOLF and APOLLO_WOLF share one counter, SPIRIT counts toward
            // KILL_X_GORGONS, and any type not listed adds nothing.
            switch (_enemy.Config.Type)
            {
                case EnemyType.BOAR:
                    awd.AddAwardCollectableProgress(AwardCollectableType.KILL_X_BOARS, 1);
                    break;
                case EnemyType.SUCCUBUS:
                    awd.AddAwardCollectableProgress(AwardCollectableType.KILL_X_SUCCUBUS, 1);
                    break;
                case EnemyType.WOLF:
                case EnemyType.APOLLO_WOLF:
                    awd.AddAwardCollectableProgress(AwardCollectableType.KILL_X_WOLFS, 1);
                    break;
                case EnemyType.SPIRIT:
                    awd.AddAwardCollectableProgress(AwardCollectableType.KILL_X_GORGONS, 1);
                    break;
                case EnemyType.EVIL_SCROLL:
                    awd.AddAwardCollectableProgress(AwardCollectableType.KILL_X_SCROLLS, 1);
                    break;
            }
        }
    }
}
