/*
 * Enemy that patrols and stuns the first scareable worker found inside its threat zone.
 * GoToMainState resumes the patrol from PatrolIndex.
 */
using Interactable;
using UnityEngine;

namespace game
{
    public class Scorpion : CEnemy
    {
        public InteractableObject StunPrefab;

        public override void GoToMainState()
        {
            StateMachine.SetState(new EnemyPatrolState(this, PatrolIndex));
        }

        protected override void Update()
        {
            // The zone is checked only while patrolling, so a stun already in progress is not
            // started again every frame.
            if (StateMachine.CurrentState.Type != typeof(EnemyPatrolState))
            {
                return;
            }

            var threatZoneCollider = Config.ThreatZoneCollider;
            // The collider's center is local to it and is converted to world space before the zone
            // query.
            CWorker worker = UnitController.GetWorkersInZone(threatZoneCollider.transform.TransformPoint(threatZoneCollider.center), threatZoneCollider.radius)
                .Find((w) => w.CanBeScared());

            if (worker != null)
            {
                StateMachine.SetState(new ScorpionStunWorkerState(this, worker));
            }
        }
    }
}
