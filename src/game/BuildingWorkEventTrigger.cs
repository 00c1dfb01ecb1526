/*
 * Fires this trigger each time the referenced building worker controller reports that building
 * work has started.
 */
using Interactable;
using UnityEngine;

namespace game
{
    public class BuildingWorkEventTrigger : GameEventTrigger
    {
        public BuildingWorkerController BuildingWorkerController;

        public override void Init()
        {
            BuildingWorkerController.OnBuildingWorkStarted.AddListener(Trigger);
        }
    }
}
