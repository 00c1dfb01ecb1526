/*
 * Lets one worker work a building. A left click requests an E_WORKER, the arriving worker is put
 * into BuildingWorkingState, and a later left click stops the work. IsWorkTarget is true only
 * while a request is pending, and right click cancels only then. Workers holds whoever has
 * arrived. The two UnityEvents report when work starts and stops.
 */
using System.Collections.Generic;
using game;
using UnityEngine;
using UnityEngine.Events;
using static game.CLevelController;

namespace Interactable
{
    public class BuildingWorkerController : WorkerController
    {

        public UnityEvent OnBuildingWorkStarted = new UnityEvent();
        public UnityEvent OnBuildingWorkStopped = new UnityEvent();

        protected override void CancelInteraction()
        {
            OnBuildingWorkStopped.Invoke();
            IsWorkTarget = false;
            // Drops any pending request before the arrived workers are reset.
            Self.GetGameWorkersInterface().RemoveWorkerTarget(Self);
            ResetArrivedWorkers();
        }

        protected override void OnWorkerArrived(CWorker worker)
        {
            Workers.Add(worker);
            // The request is fulfilled, so this building no longer waits for a worker.
            IsWorkTarget = false;
            worker.StateMachine.SetState(new BuildingWorkingState(worker));
            OnBuildingWorkStarted.Invoke();
        }

        protected override bool IsInteractionAllowed()
        {
            // Allowed only when idle: no pending request, no worker present, and a worker able to
            // come.
            return !IsWorkTarget && WorkerCanCame() && Workers.Count == 0;
        }

        protected override bool IsBubbleAllowed()
        {
            return !IsWorkTarget;
        }

        protected override void InitListeners()
        {
            Self.MouseEvents.OnMouseLeftDownInteraction.AddListener(() =>
            {
                // Clicking while a worker is present acts as a stop button rather than a new
                // request.
                if (Workers.Count > 0)
                {
                    CancelInteraction();
                    return;
                }

                if (IsWorkTarget || !WorkerCanCame()) return;

                Self.GetGameWorkersInterface().AddWorkerTarget(Self, new List<E_PEOPLE_TYPE> {E_PEOPLE_TYPE.E_WORKER});
                IsWorkTarget = true;
            });

            Self.MouseEvents.OnMouseRightDownInteraction.AddListener(() =>
            {
                if(IsWorkTarget)
                    CancelInteraction();
            });

            InitCheckMarker();
        }

        protected override void AddBubbleInfo(BubbleInfo info)
        {
            // These are text keys; the title switches between stopping and requesting a worker.
            info.Title = Workers.Count > 0 ? "stop_working" : "add_worker";
        }
    }
}
