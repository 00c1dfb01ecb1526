/*
 * Fires once when a worker can reach the target object's place, checked on each road-danger
 * change.
 */
using UnityEngine;
using UnityEngine.Events;
using Interactable;


namespace game
{
    public class ObjectReachableEventTrigger : GameEventTrigger
    {
        public InteractableObject InteractableObject;

        public override void Init()
        {
            CLevelController.Instance.OnRoadDangerChange.AddListener(OnRoadDangerChange);
        }
        
        private void OnRoadDangerChange()
        {
            // Never clears, so after the first success later changes are ignored.
            if (IsTriggered || InteractableObject == null)
                return;

            if (CLevelController.Instance.GetUnitController().WorkerCanCame(E_PEOPLE_TYPE.E_WORKER, InteractableObject.PlacePos, false))
            {
                Trigger();
            }
        }

    }
}
