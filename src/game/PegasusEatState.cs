/*
 * Sends the pegasus at run speed to its feeder, where it faces the feeder, plays the feed
 * animation and starts the feeder's manual timer. When the feeder's current state finishes its
 * transition, the feeding is counted and the pegasus goes back to patrol. The listener is added
 * when the state is entered and removed when it exits, so a later transition cannot switch the
 * pegasus again.
 */
using System.Collections;
using Interactable;
using UnityEngine;

namespace game
{
    public class PegasusEatState : BaseState
    {
        public override System.Type Type => typeof(PegasusEatState);

        private readonly Pegasus _pegasus;

        private int _currentMoveIndex;
        private bool _inverseMoveDirection;

        public PegasusEatState(Pegasus pegasus)
        {
            _pegasus = pegasus;
        }
        
        public override IEnumerator Tick()
        {
            yield return _pegasus.MoveToPoint(_pegasus.Feeder.PlacePos, true);
            _pegasus.StopMoving();
            _pegasus.SetDirection(_pegasus.Feeder.transform.position, false);
            _pegasus.Animator.Play("feed");
            // The feeder's timer starts only after the pegasus has arrived, so the transition that
            // ends this state can't finish during the walk.
            _pegasus.Feeder.ActivateManualTimeState();
        }

        public override void OnStateEnter()
        {
            _pegasus.Speed = _pegasus.RunSpeed;
            _pegasus.Feeder.CurrentStateData.Transition.OnTransitionFinished.AddListener(OnTransitionFinished);
        }

        public override void OnStateExit()
        {
            _pegasus.Feeder.CurrentStateData.Transition.OnTransitionFinished.RemoveListener(OnTransitionFinished);
        }

        private void OnTransitionFinished(StateTransition transition)
        {
            _pegasus.FeededTimes++;
            _pegasus.StateMachine.SetState(new PegasusPatrolState(_pegasus));
        }
    }
}
