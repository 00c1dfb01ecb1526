/*
 * Plays the worker's awake animation when its animator has one, waits for that clip to finish, and
 * then hands the worker to IdleState.
 */
using System.Collections;
using UnityEngine;

namespace game
{
    public class AwakeAnimationState : BaseState
    {
        private static readonly int Awakening = Animator.StringToHash("awake");

        private float _duration = 0;
        private readonly CWorker _worker;

        public override System.Type Type => typeof(AwakeAnimationState);

        public AwakeAnimationState(CWorker worker)
        {
            _worker = worker;
        }

        public override IEnumerator Tick()
        {
            yield return null;

            // Workers whose animator controller has no awake state skip straight to IdleState.
            if (_worker.Animator.HasState(0, Awakening))
            {
                _worker.RotateFace();
                _worker.Animator.Play(Awakening);
                // Yields once after Play so that GetCurrentAnimatorStateInfo reports the awake
                // clip rather than the previous state's normalizedTime.
                yield return null;
                while (_worker.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
                {
                    yield return null;
                }
            }

            _worker.StateMachine.SetState(new IdleState(_worker));
        }
    }
}
