/*
 * A goblin enemy that acts only while patrolling. On each such frame it looks for a visible worker
 * that can be scared, switches to GoblinKickState against the first one it finds, and scares
 * workers. When a hero reaches it, it is detained, and while detained it cannot be a target.
 */
using System;

namespace game
{
    public class Goblin : CEnemy
    {
        /// <summary>
        /// Seconds that GoblinDetainedState holds this goblin before letting it go.
        /// </summary>
        public float DetentionTime = 10f;
        
        [NonSerialized]
        public GoblinBase GoblinBase;

        void Start()
        {
            // The first GoblinBase in the scene. GoblinKickState passes it to
            // CapturedByGoblinState as the place captured workers go.
            GoblinBase = FindObjectOfType<GoblinBase>();
        }

        protected override void Update()
        {
            if (StateMachine.CurrentState.Type != typeof(EnemyPatrolState))
            {
                return;
            }

            var target = GetVisibleWorkers().Find(w => w.CanBeScared());

            if (target != null)
            {
                StateMachine.SetState(new GoblinKickState(this, target));
            }

            // Still runs on the frame in which the kick state was just set, because nothing
            // returns after SetState.
            ScareWorkers();
        }
        
        public override bool CanBeTarget()
        {
            return base.CanBeTarget() && StateMachine.CurrentState.Type != typeof(GoblinDetainedState);
        }

        public override void ReachedByHero(CWorker hero)
        {
            CheckMarker.SetActive(false);
            StateMachine.SetState(new GoblinDetainedState(this, hero));
        }
    }
}
