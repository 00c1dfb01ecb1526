/*
 * Enemy that picks working workers as targets. One static dictionary is shared by every wolf, so
 * no worker is claimed by two wolves at once. GetWorkerTarget claims the first visible worker that
 * is in WorkingState, unclaimed and reachable without a dangerous road point. ReleaseWorkerTarget
 * and OnDestroy give claims back.
 */
using System.Collections.Generic;
using System.Linq;

namespace game
{
    public class Wolf : CEnemy
    {
        /// <summary>
        /// Maps each claimed worker to the wolf holding the claim.
        /// </summary>
        private static readonly Dictionary<CWorker, CEnemy> WorkerTargetToEnemyDict =
            new Dictionary<CWorker, CEnemy>();

        public CEnemy SummonPrefab;
        public int SummonCount;

        public override void GoToMainState()
        {
            StateMachine.SetState(new WolfBehaviorState(this));
        }

        public CWorker GetWorkerTarget()
        {
            List<CWorker> visibleWorkers = GetVisibleWorkers();
            if (visibleWorkers.Count == 0)
            {
                return null;
            }

            var worker = visibleWorkers
                .Find((w) => w.StateMachine.CurrentState.Type == typeof(WorkingState)
                    && !WorkerTargetToEnemyDict.ContainsKey(w)
                    && CWaypoints.Instance.GetRoadDangerousPoint(CurrentRoadPoint, w.CurrentRoadPoint, true) == null);

            if (worker != null)
            {
                // Records the claim right away, so other wolves skip this worker from now on.
                WorkerTargetToEnemyDict.Add(worker, this);
            }

            return worker;
        }

        public void ReleaseWorkerTarget(CWorker target)
        {
            if (target == null)
            {
                return;
            }

            // Only the wolf that holds the claim can release it.
            if (WorkerTargetToEnemyDict.ContainsKey(target) && WorkerTargetToEnemyDict[target] == this)
            {
                WorkerTargetToEnemyDict.Remove(target);
            }
        }

        private void OnDestroy()
        {
            // Removes the first claim found that belongs to this wolf.
            if (WorkerTargetToEnemyDict.ContainsValue(this))
            {
                var worker = WorkerTargetToEnemyDict.FirstOrDefault(pair => pair.Value == this).Key;
                WorkerTargetToEnemyDict.Remove(worker);
            }
        }
    }
}
