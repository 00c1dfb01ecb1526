/*
 * Worker state for resting at the home point. It stops the worker and turns its face, then hides
 * it unless VisibleAtHomePoint is set, playing the "worker_in" sound when it hides. Leaving the
 * state makes the worker visible again.
 */
using UnityEngine;

namespace game
{
    public class HomeIdleState : BaseState
    {
        private CWorker Worker;
        public override System.Type Type => typeof(HomeIdleState);

        public HomeIdleState(CWorker worker)
        {
            Worker = worker;
        }
        
        public override void OnStateEnter()
        {
            Worker.StopMoving();
            Worker.RotateFace();
            if (!Worker.VisibleAtHomePoint)
            {
                Worker.IsVisible = false;
                GameController.Instance.GetSoundManager().PlayOneShotSound("worker_in");
            }
        }

        public override void OnStateExit()
        {
            Worker.IsVisible = true;
        }
    }
}
