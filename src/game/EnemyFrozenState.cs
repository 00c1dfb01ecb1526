/*
 * Freezes an enemy for a given time. On entry its animator and mouse interaction are switched off
 * and it leaves the active-enemy list; on exit all three are restored. Tick shows the "iceblock"
 * child with its show clip and counts the freeze time down each frame. It then plays hide, waits
 * for that clip to end for at most about three seconds, hides the block and sends the enemy to its
 * main state.
 */
using System.Collections;
using UnityEngine;

namespace game
{
    public class EnemyFrozenState : BaseState
    {
        private CEnemy _enemy;
        /// <summary>
        /// Tick decrements this in place, so a state instance holds the remaining time of a single
        /// freeze.
        /// </summary>
        private float _freezeTime;

        public override System.Type Type => typeof(EnemyFrozenState);

        public EnemyFrozenState(CEnemy enemy, float freezeTime)
        {
            _enemy = enemy;
            _freezeTime = freezeTime;
        }

        public override IEnumerator Tick()
        {
            var iceblock = _enemy.transform.Find("iceblock");
            iceblock.gameObject.SetActive(true);
            iceblock.GetComponentInChildren<Animator>().Play("show");

            // For example, a freeze time of 2 at 60 fps ends after about 120 frames. A value of
            // zero or less skips the wait entirely.
            while (_freezeTime > 0f)
            {
                _freezeTime -= Time.deltaTime;
                yield return null;
            }

            iceblock.GetComponentInChildren<Animator>().Play("hide");
            // Waits one frame so the state info reports the hide clip.
            yield return null;

            // Cap so the wait ends even if the hide clip never reaches normalizedTime 1, for
            // example when it loops.
            var maxTime = 3f;
            var passedTime = 0f;
            // Reads the ice block's animator, which plays the hide animation.
            while (iceblock.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime < 1f && passedTime <= maxTime)
            {
                passedTime += Time.deltaTime;
                yield return null;
            }

            iceblock.gameObject.SetActive(false);
            _enemy.GoToMainState();
        }

        public override void OnStateEnter()
        {
            // With its Animator disabled, the enemy holds its current pose for the whole freeze.
            _enemy.Animator.enabled = false;
            _enemy.MouseEvents.IsInteractionDisabled = true;
            CLevelController.Instance.GetUnitController().RemoveActiveEnemy(_enemy);
        }

        public override void OnStateExit()
        {
            _enemy.Animator.enabled = true;
            _enemy.MouseEvents.IsInteractionDisabled = false;
            CLevelController.Instance.GetUnitController().AddActiveEnemy(_enemy);
        }
    }
}
