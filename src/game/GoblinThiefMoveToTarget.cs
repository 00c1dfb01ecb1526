/*
 * Walks a goblin thief to the chosen target's place position and then starts GoblinThiefWorkState
 * on it. The target is not rechecked here; GoblinThiefWorkState does that on entry and sends the
 * thief home if the target no longer qualifies.
 */
using System;
using System.Collections;
using UnityEngine;

namespace game
{
    public class GoblinThiefMoveToTarget : BaseState
    {
        private readonly GoblinThief _goblin;
        private readonly Interactable.InteractableObject _target;

        public override Type Type => typeof(GoblinThiefMoveToTarget);

        public GoblinThiefMoveToTarget(GoblinThief goblin, Interactable.InteractableObject target)
        {
            _goblin = goblin;
            _target = target;
        }

        public override IEnumerator Tick()
        {
            yield return _goblin.MoveToPoint(_target.PlacePos, true);
            _goblin.StateMachine.SetState(new GoblinThiefWorkState(_goblin, _target));
        }
    }
}
