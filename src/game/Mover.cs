/*
 * A character that idles at a fixed start rotation until Move sends it to the road point nearest
 * TargetPoint, passing Delay to the move state.
 */
using UnityEngine;

namespace game
{
    public class Mover : CMovingCharacter
    {
        public GameObject TargetPoint;
        public float Delay;

        void Start ()
        {
            StartRotation = Quaternion.Euler (0, -90, 35.7f);

            // A state set before Start runs is kept rather than replaced by idle.
            if (StateMachine.CurrentState == null)
            {
                StateMachine.SetState(new StandIdleState(this));
            }
        }

        public void Move()
        {
            StateMachine.SetState(new MoveToPointState (this, CWaypoints.Instance.GetNearPoint (TargetPoint.transform.position), Delay));
        }
    }
}
