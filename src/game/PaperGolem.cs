/*
 * Turns the points of an attached Graph into nearby road waypoints and walks the golem to the last
 * of them. With no points the golem sits in EmptyState.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace game
{
    public class PaperGolem : CMovingCharacter
    {
        public readonly List<Point> MoveWaypoints = new List<Point>();

        private void Start()
        {
            var graph = GetComponent<Graph>();
            if (graph.Points.Count > 0)
            {
                graph?.Points.ForEach(p =>
                {
                    // Graph points are local to the golem. They are converted to world space
                    // before being snapped to the nearest waypoint.
                    MoveWaypoints.Add(CWaypoints.Instance.GetNearPoint(transform.TransformPoint(p.Point)));
                });
                StateMachine.SetState(new MoveToPointState(this, MoveWaypoints.Last(), 0f));
            }
            else
            {
                StateMachine.SetState(new EmptyState());
            }

            StartRotation = Quaternion.Euler(0f, -90f, 35.7f);
        }
    }
}
