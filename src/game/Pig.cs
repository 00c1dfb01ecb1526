/*
 * Moves a pig along its Graph points, snapped to road waypoints, using NpcWaypointsMoveBehavior,
 * and pauses it while a worker interacts with it. Delegates registered on its InteractableObject
 * switch it to StandIdleState when an interaction is handled and back to waypoint movement when it
 * is cancelled.
 */
using System.Collections.Generic;
using Interactable;
using UnityEngine;

namespace game
{
    public class Pig : CMovingCharacter
    {
        public readonly List<Point> MoveWaypoints = new List<Point>();

        public NpcMoveSettings MoveSettings;
        public bool IsEnchantedWorker;

        [HideInInspector]
        public InteractableObject InteractableObject;

        private CWorker _worker;

        private void Start()
        {
            GetComponent<Graph>().Points.ForEach(p =>
            {
                MoveWaypoints.Add(CWaypoints.Instance.GetNearPoint(transform.TransformPoint(p.Point)));
            });

            InteractableObject = GetComponent<InteractableObject>();
            InteractableObject.HandleInteractionDelegates.Add(OnHandleInteraction);
            InteractableObject.CancelInteractionDelegates.Add(OnCancelInteraction);
            StateMachine.SetState(new NpcWaypointsMoveBehavior(this, MoveWaypoints, MoveSettings));
        }

        private void OnCancelInteraction()
        {
            // Restarts movement with a new behaviour built from the same waypoints and settings.
            StateMachine.SetState(new NpcWaypointsMoveBehavior(this, MoveWaypoints, MoveSettings));
        }

        private void OnHandleInteraction()
        {
            StateMachine.SetState(new StandIdleState(this));
        }
    }
}
