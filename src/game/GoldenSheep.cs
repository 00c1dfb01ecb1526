/*
 * Moves a golden sheep along a route, one leg each time its interactable object enters a new
 * state. Once all of those states are finished, the sheep goes to its final state. Start builds
 * the route once: it takes the attached Graph's local points, turns them into world positions and
 * snaps each to the nearest road waypoint. _currentWaypointIndex counts the legs already started.
 */
using System.Collections.Generic;
using Interactable;
using UnityEngine;
using UnityEngine.Events;

namespace game
{
    public class GoldenSheep : CMovingCharacter
    {
        [HideInInspector]
        public InteractableObject InteractableObject;

        public readonly List<Point> MoveWaypoints = new List<Point>();
        private int _currentWaypointIndex = 0;

        private void Start()
        {
            GetComponent<Graph>()?.Points.ForEach(p => MoveWaypoints.Add(CWaypoints.Instance.GetNearPoint(transform.TransformPoint(p.Point))));
            InteractableObject = GetComponent<InteractableObject>();
            InteractableObject.StatesApi.OnNewCurrentState.AddListener(OnStateCompleted);
            InteractableObject.StatesApi.OnAllStatesFinished.AddListener(() => StateMachine.SetState(new GoldenSheepFinalState(this)));
            
            StateMachine.SetState(new StandIdleState(this));
        }

        private void OnStateCompleted()
        {
            // After every waypoint has been used, later state changes are ignored. With three
            // waypoints, the fourth change does nothing.
            if (_currentWaypointIndex < MoveWaypoints.Count)
            {
                StateMachine.SetState(new GoldenSheepMoveState(this, MoveWaypoints[_currentWaypointIndex]));
                ++_currentWaypointIndex;
            }
        }

        /// <summary>
        /// Matches the listener signature of OnNewCurrentState; the StateInfo argument is not used.
        /// </summary>
        void OnStateCompleted(StateInfo stateInfo)
        {
            OnStateCompleted();
        }
    }
}
