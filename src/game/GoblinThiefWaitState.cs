/*
 * Idles a goblin thief between raids. The first visit waits InitialDelay and then CycleCooldown,
 * while later visits wait only CycleCooldown. It then polls Targets once a second and heads for
 * the first suitable one.
 */
using System;
using System.Collections;
using UnityEngine;

namespace game
{
    public class GoblinThiefWaitState : BaseState
    {
        private readonly GoblinThief _goblin;

        public override Type Type => typeof(GoblinThiefWaitState);

        public GoblinThiefWaitState(GoblinThief goblin)
        {
            _goblin = goblin;
        }

        public override IEnumerator Tick()
        {
            if (!_goblin.FirstDelayPassed)
            {
                _goblin.FirstDelayPassed = true;
                yield return new WaitForSeconds(_goblin.InitialDelay);
            }
            
            yield return new WaitForSeconds(_goblin.CycleCooldown);

            while (true)
            {
                // With targets A (no state data), B (a time state) and C (any other state), C is
                // chosen.
                var target = _goblin.Targets.Find(t => t.CurrentStateData != null && !t.CurrentStateData.IsTimeState());

                if (target != null)
                {
                    _goblin.StateMachine.SetState(new GoblinThiefMoveToTarget(_goblin, target));
                    yield break;
                }

                yield return new WaitForSeconds(1f);
            }
        }

        public override void OnStateEnter()
        {
            // Any interaction in progress with the thief is cancelled when it starts waiting.
            if (_goblin.IsWorkTarget)
            {
                _goblin.CancelInteraction();
            }
        }
    }
}
