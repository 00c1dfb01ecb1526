/*
 * Has a succubus charm one worker. On entry the worker faces her, drops its current interaction,
 * is parked in WorkerAnimationWaitState and shows the IN_LOVE effect. Tick plays "attack" for the
 * cast time, then charms the worker, adds it to CharmedWorkers and calls GoToMainState. Exit
 * clears the effect and wakes a worker still left waiting by an interrupted cast.
 */
using System;
using System.Collections;
using UnityEngine;

namespace game
{
    public class SuccubusCastCharm : BaseState
    {
        private readonly Succubus _succubus;
        private readonly CWorker _worker;
        private readonly float _castTime;

        private float _castTimePassed;

        public override Type Type => typeof(SuccubusCastCharm);
        
        public SuccubusCastCharm(Succubus succubus, CWorker worker)
        {
            _succubus = succubus;
            _worker = worker;

            // Fixed at construction; for example, a CharmCastingTime of 2 plus a pause of 0.5
            // gives 2.5 seconds.
            _castTime = _succubus.CharmCastingTime + CLevelController.Instance.BonusesController.GetSuccubusAnimationPause();
        }

        public override IEnumerator Tick()
        {
            _succubus.SetDirection(_worker.transform.position, false);
            _succubus.Animator.Play("attack");

            _castTimePassed = 0f;

            // The cast is timed by summed deltaTime, not by animation progress.
            while (_castTimePassed < _castTime)
            {
                _castTimePassed += Time.deltaTime;
                yield return null;
            }

            _worker.StateMachine.SetState(new WorkerCharmedState(_worker, _succubus));
            _succubus.CharmedWorkers.Add(_worker);
            _succubus.GoToMainState();
        }

        public override void OnStateExit()
        {
            _worker.SetEffectByName(CMovingCharacter.ParticleEffects.IN_LOVE, false);
            // A worker that is already charmed keeps WorkerCharmedState; only a worker whose cast
            // was interrupted is woken.
            if (_worker.StateMachine.CurrentState.Type == typeof(WorkerAnimationWaitState))
            {
                _worker.StateMachine.SetState(new AwakeAnimationState(_worker));
            }
        }

        public override void OnStateEnter()
        {
            _worker.SetDirection(_succubus.transform.position, false);
            _worker.TargetObject?.CancelInteraction();
            _worker.StateMachine.SetState(new WorkerAnimationWaitState(_worker));
            
            _worker.SetEffectByName(CMovingCharacter.ParticleEffects.IN_LOVE, true);
        }
    }
}
