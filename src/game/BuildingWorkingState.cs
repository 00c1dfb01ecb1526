/*
 * Hides a worker while it works inside a building. Entry stops its movement and clears IsVisible,
 * and exit sets IsVisible again, whichever state comes next.
 */
using UnityEngine;

namespace game
{
    public class BuildingWorkingState : BaseState
    {
        private CWorker _worker;
        public override System.Type Type => typeof(BuildingWorkingState);

        public BuildingWorkingState(CWorker worker)
        {
            _worker = worker;
        }

        public override void OnStateEnter()
        {
            _worker.StopMoving();
            _worker.IsVisible = false;
        }

        public override void OnStateExit()
        {
            _worker.IsVisible = true;
        }
    }
}
