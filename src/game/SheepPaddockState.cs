/*
 * Keeps a sheep penned in a paddock. Entering counts one sheep caught for the award, snaps the
 * sheep into the paddock's sheep position and starts a per-frame wolf watch. A wolf inside the
 * radar makes the sheep leave through the "SheepMoveBehavior" state. Exiting frees the paddock,
 * restores interaction and stops the watch.
 */
using System.Collections;
using Interactable;
using UnityEngine;

namespace game
{
    public class SheepPaddockState : BaseState
    {
        public override System.Type Type => typeof(SheepPaddockState);

        private readonly Sheep _sheep;
        private readonly SheepPaddock _sheepPaddock;

        private Coroutine _watchForWolfCoroutine;
        
        public SheepPaddockState(Sheep sheep, SheepPaddock paddock)
        {
            _sheep = sheep;
            _sheepPaddock = paddock;
        }

        public override void OnStateExit()
        {
            _sheepPaddock.Deoccupy();
            _sheep.InteractableObject.MouseEvents.IsInteractionDisabled = false;
            // The watch was started on the sheep's own component, so it has to be stopped there;
            // otherwise it keeps running after the state is left.
            _sheep.StopCoroutine(_watchForWolfCoroutine);
        }

        public override void OnStateEnter()
        {
            // Progress is added on every entry, so a sheep that leaves and is penned again counts
            // twice.
            GameController.Instance.GetAwardsController().AddAwardCollectableProgress(AwardCollectableType.CATCH_X_SHEEP, 1);

            if (!_sheep.CanFreePaddock)
            {
                // When CanFreePaddock is false, the player can't click the sheep out; the exit
                // handler re-enables interaction.
                _sheep.InteractableObject.MouseEvents.IsInteractionDisabled = true;
            }
            
            _sheep.StopMoving();
            _sheep.RotateFace();
            _sheepPaddock.Occupy(_sheep);
            _sheep.transform.position = _sheepPaddock.SheepPosTransform.position;
            _sheep.SetZPos();
            _watchForWolfCoroutine = _sheep.StartCoroutine(WatchForWolfs());
        }

        private IEnumerator WatchForWolfs()
        {
            CUnitController unitController = CLevelController.Instance.GetUnitController();
            // Centre and radius are read once, when the watch starts. A radar whose size.x is 6
            // gives a radius of 3.
            Vector3 zoneCenter = _sheepPaddock.WolfsRadar.transform.position;
            float radius = _sheepPaddock.WolfsRadar.size.x / 2;
            
            while (true)
            {
                // Only WOLF and APOLLO_WOLF enemies trigger the escape; any other enemy in the
                // zone is ignored.
                if (unitController.GetEnemiesInAZone(zoneCenter, radius).Find(e => e.Config.Type == EnemyType.WOLF || e.Config.Type == EnemyType.APOLLO_WOLF) != null)
                {
                    _sheep.SetState("SheepMoveBehavior");
                }
                yield return null;
            }
        }
    }
}
