/*
 * Enemy that, while patrolling, turns the first visible scareable worker to stone through
 * PutWorkerIntoStone and calls ScareWorkers on every patrol frame.
 */
namespace game
{
    public class Spirit : CEnemy
    {
        public WorkerStonedState.StonedPrefabType AbilityPrefabType;

        protected override void Update()
        {
            if (StateMachine.CurrentState.Type != typeof(EnemyPatrolState))
            {
                return;
            }

            CWorker worker = GetVisibleWorkers().Find((w) => w.CanBeScared());
            if (worker != null)
            {
                StateMachine.SetState(new PutWorkerIntoStone(this, worker));
            }

            ScareWorkers();
        }
    }
}
