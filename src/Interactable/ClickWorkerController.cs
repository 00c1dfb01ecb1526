/*
 * Adds 1 to the current state's normalized transition progress on each interaction, instead of
 * sending a worker. Interaction and the bubble are blocked while work is in progress.
 */
using game;
using UnityEngine;

namespace Interactable
{
    public class ClickWorkerController : WorkerController
    {
        protected override bool IsInteractionAllowed()
        {
            return !IsWorkInProgress;
        }

        protected override bool IsBubbleAllowed()
        {
            return !IsWorkInProgress;
        }

        protected override void InitListeners()
        {
            Self.HandleInteractionDelegates.Add(delegate
            {
                Self.StatesApi.CurrentStateData.Transition.AddNormalizedProgress(1f);
            });
        }

    }
}
