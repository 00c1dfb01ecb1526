/*
 * An enemy that patrols and scares nearby workers. Targeting it needs a special resource besides a
 * free worker and the usual price. Update checks the threat zone only while patrolling. Hovering
 * shows a cost bubble when the resource is missing. Clicking checks the resource, a free worker
 * and the price, in that order, before the enemy is queued as a target. CheckMarker is shown once
 * the enemy is targeted, and it stops both handlers from acting again.
 */
using System.Collections.Generic;
using UnityEngine;

namespace game
{
    public class LivingScroll : CEnemy
    {
        public Sprite SpecialRequirementsSprite;

        public override void GoToMainState()
        {
            StateMachine.SetState(new EnemyPatrolState(this, PatrolIndex));
        }
        
        protected override void Update()
        {
            if (StateMachine.CurrentState.Type != typeof(EnemyPatrolState))
            {
                return;
            }
            
            var zone = Config.ThreatZoneCollider;
            // Only the first scarable worker found triggers the scare, and the scare state
            // replaces patrol. Later frames skip this check until the enemy patrols again.
            var worker = UnitController.GetWorkersInZone(zone.transform.TransformPoint(zone.center), zone.radius, true).Find(w => w.CanBeScared());

            if (worker != null)
            {
                StateMachine.SetState(new EnemyAnimatedScareState(this, worker));
            }
        }

        protected override void OnMouseEnterHandler()
        {
            if (!CanBeTarget() || CheckMarker.activeSelf)
            {
                return;
            }
            
            // The bubble appears only while the level's resources lack the required sprite. The
            // hit circle below is shown either way.
            if (!CLevelController.Instance.Resources.ContainsKey(SpecialRequirementsSprite))
            {
                CLevelController.Instance.Bubble.ShowBubble(new BubbleInfo(
                    "attack_enemy",
                    transform.position,
                    Config.SetTargetPrice,
                    null,
                    new List<E_PEOPLE_TYPE> { Config.CanBeTargetedBy },
                    null)
                {
                    RequiredRes = new List<Sprite> {SpecialRequirementsSprite},
                    FollowGameObject = gameObject
                });
            }

            HitCircle.Show(true);
        }
        
        protected override void HandleInteraction()
        {
            // Every free check is done before any payment, so nothing is charged when no worker of
            // the required type is free or the resource is missing.
            if (!CanBeTarget() || CheckMarker.activeSelf || UnitController.GetFreeWorkerByType(Config.CanBeTargetedBy) == null || !CLevelController.Instance.Resources.ContainsKey(SpecialRequirementsSprite))
            {
                return;
            }
            
            // An empty price skips payment. A failed payment leaves the enemy untargeted and the
            // marker hidden.
            if (!Config.SetTargetPrice.IsEmpty() && !CLevelController.Instance.PayPrice(Config.SetTargetPrice))
            {
                return;
            }
            
            UnitController.AddWorkerTarget(this, new List<E_PEOPLE_TYPE> {Config.CanBeTargetedBy});
            CheckMarker.SetActive(true);
        }
    }
}
