/*
 * Fires this trigger each time the referenced building worker controller reports that building
 * work has stopped.
 */
using Interactable;
using UnityEngine;

namespace game
{
    public class BuildingWorkFinishedEventTrigger : GameEventTrigger
    {
        public BuildingWorkerController BuildingWorkerController;

        public override void Init()
        {
            BuildingWorkerController.OnBuildingWorkStopped.AddListener(Trigger);
        }
    }
}
