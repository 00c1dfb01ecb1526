/*
 * Sphinx that flies on by one waypoint each time its interactable enters a new state or finishes
 * all of its states. Start snaps its Graph points to road waypoints and listens to both StatesApi
 * events. Each event starts SphinxFlyState toward the next waypoint in order until none are left.
 */
using System.Collections.Generic;
using System.Linq;
using Interactable;
using UnityEngine;

namespace game
{
    public class Sphinx : CMovingCharacter
    {
        public readonly List<Point> MoveWaypoints = new List<Point>();

        [HideInInspector]
        public InteractableObject InteractableObject;

        private int _currentWaypointIndex = 0;

        private void Start()
        {
            GetComponent<Graph>()?.Points.ForEach(p =>
            {
                MoveWaypoints.Add(CWaypoints.Instance.GetNearPoint(transform.TransformPoint(p.Point)));
            });

            InteractableObject = GetComponent<InteractableObject>();
            InteractableObject.StatesApi.OnNewCurrentState.AddListener(OnStateCompleted);
            InteractableObject.StatesApi.OnAllStatesFinished.AddListener(OnStateCompleted);
            StateMachine.SetState(new EmptyState());
            StartRotation = Quaternion.Euler(0f, -90f, 35.7f);
        }

        private void OnStateCompleted()
        {
            // Events after the last waypoint are ignored. For example, with 2 waypoints the third
            // event does nothing.
            if (_currentWaypointIndex < MoveWaypoints.Count)
            {
                StateMachine.SetState(new SphinxFlyState(this, MoveWaypoints[_currentWaypointIndex]));
                _currentWaypointIndex++;
            }
        }

        /// <summary>
        /// Adapts the StateInfo event signature to the parameterless handler.
        /// </summary>
        private void OnStateCompleted(StateInfo stateInfo) => OnStateCompleted();
    }
}
