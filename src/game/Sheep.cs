/*
 * Sheep that wander their waypoints until a worker herds them into a paddock managed by a parent
 * SheepsController. Start snaps the Graph points to road waypoints and registers interaction
 * checks and callbacks on the InteractableObject. A sheep moves between waypoint movement,
 * StandIdleState while it is being handled, and the paddock states that SetState chooses by name.
 * Interaction is refused, and the paddocks are highlighted, when no free paddock exists.
 */
using System.Collections.Generic;
using Interactable;
using UnityEngine;

namespace game
{
    public class Sheep : CMovingCharacter
    {
        public readonly List<Point> MoveWaypoints = new List<Point>();

        public NpcMoveSettings MoveSettings;
        public bool CanFreePaddock;

        [HideInInspector]
        public InteractableObject InteractableObject;

        [HideInInspector]
        public SheepsController SheepsController;

        /// <summary>
        /// Maps a state name given as a string to a new state and ignores unknown names. The
        /// paddock passed on may be null.
        /// </summary>
        public void SetState(string stateName)
        {
            switch (stateName)
            {
                case "SheepMoveToPaddockState":
                    var paddock = SheepsController.GetFreePaddock(this);
                    StateMachine.SetState(new SheepMoveToPaddockState(this, paddock));
                    break;
                case "SheepMoveBehavior":
                    // Going back to free movement resets the interactable to its "paddock" state
                    // unless it is already in it.
                    if (InteractableObject.StatesApi.CurrentStateData.StateName != "paddock")
                    {
                        InteractableObject.StatesApi.SetStateByName("paddock");
                    }
                    StateMachine.SetState(new NpcWaypointsMoveBehavior(this, MoveWaypoints, MoveSettings));
                    break;
                default:
                    break;
            }
        }

        private void Start()
        {
            // Found on this object or on one of its ancestors.
            SheepsController = GetComponentInParent<SheepsController>();
            GetComponent<Graph>().Points.ForEach(p =>
            {
                MoveWaypoints.Add(CWaypoints.Instance.GetNearPoint(transform.TransformPoint(p.Point)));
            });
            InteractableObject = GetComponent<InteractableObject>();
            InteractableObject.HandleInteractionDelegates.Add(OnHandleInteraction);
            InteractableObject.CancelInteractionDelegates.Add(OnCancelInteraction);
            InteractableObject.InteractionAllowedChecks.Add(SheepInteractionAllowed);
            InteractableObject.WorkerArrivedDelegates.Add(OnWorkerArrived);
            StateMachine.SetState(new NpcWaypointsMoveBehavior(this, MoveWaypoints, MoveSettings));
        }

        /// <summary>
        /// A sheep already in a paddock can be interacted with only when CanFreePaddock is set.
        /// Otherwise a free paddock must exist and the sheep must be in waypoint movement.
        /// </summary>
        private bool SheepInteractionAllowed()
        {
            if (StateMachine.CurrentState.Type == typeof(SheepPaddockState))
            {
                return CanFreePaddock;
            }

            var paddock = SheepsController.GetFreePaddock(this);
            var interactionAllowed = paddock != null
                && (StateMachine.CurrentState.Type == typeof(SheepPaddockState)
                    || StateMachine.CurrentState.Type == typeof(NpcWaypointsMoveBehavior));

            // When every paddock is taken, the paddocks are highlighted and the check fails.
            if (paddock == null)
            {
                SheepsController.HighlightPaddocks();
            }

            return interactionAllowed;
        }

        private void OnCancelInteraction()
        {
            StateMachine.SetState(new NpcWaypointsMoveBehavior(this, MoveWaypoints, MoveSettings));
        }

        /// <summary>
        /// Re-checks when the worker arrives, because the paddock that was free when the order was
        /// given may have been taken since. If none is free, the interaction is cancelled.
        /// </summary>
        private void OnWorkerArrived(CWorker worker)
        {
            if (SheepsController.GetFreePaddock(this) == null)
            {
                InteractableObject.CancelInteraction();
            }
        }

        private void OnHandleInteraction()
        {
            StateMachine.SetState(new StandIdleState(this));
        }
    }
}
