/*
 * Character that idles in EmptyState and, on MoveToPoint, walks to the road waypoint nearest the
 * given transform.
 */
using UnityEngine;

namespace game
{
    public class SimpleCharacter : CMovingCharacter
    {
        private void Start()
        {
            StateMachine.SetState(new EmptyState());
            StartRotation = Quaternion.Euler(0f, 90f, -35.7f);
        }

        public void MoveToPoint(Transform p)
        {
            StateMachine.SetState(new MoveToPointState(this, CWaypoints.Instance.GetNearPoint(p.position), 0f));
        }
    }
}
