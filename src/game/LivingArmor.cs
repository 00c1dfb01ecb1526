/*
 * A moving character that stands still in an empty state until MoveToPoint is called. It then
 * walks to the last point of a route taken from its Graph, with each point snapped to the nearest
 * road waypoint.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace game
{
    public class LivingArmor : CMovingCharacter
    {
        public readonly List<Point> MoveWaypoints = new List<Point>();

        void Start ()
        {
            GetComponent<Graph>()?.Points.ForEach(p => MoveWaypoints.Add(CWaypoints.Instance.GetNearPoint(transform.TransformPoint(p.Point))));
            StateMachine.SetState (new EmptyState ());
            StartRotation = Quaternion.Euler (0, -90, 35.7f);
        }

        public void MoveToPoint()
        {
            // With no Graph points, the list is empty and the call does nothing.
            if (MoveWaypoints.Count > 0)
            {
                StateMachine.SetState(new MoveToPointState(this, MoveWaypoints.Last (), 1));
            }
        }
    }
}
