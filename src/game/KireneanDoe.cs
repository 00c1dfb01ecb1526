/*
 * Drives the doe creature, which moves between several feeding spots. Each spot is a
 * KireneanDoePointConfig entry: a field to eat from, plus transforms for where the doe spawns and
 * waits. The doe starts in its main state and is switched to the captured state once all of its
 * interactable object's states are finished. While in the main state, it scares workers inside its
 * threat sphere.
 */
using System.Collections.Generic;
using Interactable;
using UnityEngine;
using UnityEngine.Events;

namespace game
{
    [System.Serializable]
    public class KireneanDoePointConfig
    {
        public InteractableObject TargetField;
        public InteractableObject TargetBlockingObject;
        public Transform TargetWaitPosition;
        public Transform TargetSpawnPosition;
    }
    
    public class KireneanDoe : CMovingCharacter
    {
        public List<KireneanDoePointConfig> PointsConfig = new List<KireneanDoePointConfig>();
        public SphereCollider ThreatZoneCollider;
        [HideInInspector]
        public InteractableObject InteractableObject;
        [HideInInspector]
        public int CurrentPointIndex;

        private void Start()
        {
            InteractableObject = GetComponent<InteractableObject>();
            StateMachine.SetState(new KireneanDoeMainState(this));
            InteractableObject.StatesApi.OnAllStatesFinished.AddListener(() => StateMachine.SetState(new KireneanDoeCapturedState(this)));
        }

        private void Update()
        {
            if (StateMachine.CurrentState.Type == typeof(KireneanDoeMainState))
            {
                var zone = ThreatZoneCollider;
                // The sphere centre is converted from collider-local to world space, but the
                // radius is passed as set on the collider. Each worker found is scared again on
                // every frame it stays in the zone.
                UnitController.GetWorkersInZone(zone.transform.TransformPoint(zone.center), zone.radius, true).ForEach(worker => worker.ScareMe());
            }
        }
    }
}
