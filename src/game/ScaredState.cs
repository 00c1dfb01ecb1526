/*
 * Worker state for a short flight toward home after a scare. On enter it cancels the current task,
 * shows the scared effect and animation, and marks the worker as recently scared. Tick follows the
 * path home for about one second, then returns to IdleState, which reads the scared flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace game
{
    public class ScaredState : BaseState
    {
        public static int IsScared = Animator.StringToHash("IsScared");

        private const float ScaredTime = 1.0f;
        private float _timePassed = 0f;
        private readonly CWorker _worker;
        
        public override System.Type Type => typeof(ScaredState);

        public ScaredState(CWorker worker)
        {
            _worker = worker;
        }
        
        public override IEnumerator Tick()
        {
            // Waits one frame before planning the path.
            yield return null;
            List<Point> roadToHome = CWaypoints.Instance.GetPath(_worker.transform.position, _worker.HomePoint);
            int i = 0;

            float endTime = Time.timeSinceLevelLoad + ScaredTime;
            // Time is checked only between waypoints. The run therefore lasts at least one second
            // unless the path ends first, and it stops after the segment that crosses the limit.
            while (Time.timeSinceLevelLoad < endTime && i < roadToHome.Count)
            {
                yield return _worker.MoveToPoint(roadToHome[i], false);
                ++i;
            }
            
            _worker.StopMoving();
            _worker.StateMachine.SetState(new IdleState(_worker));
        }

        public override void OnStateEnter()
        {
            _worker.StopMoving();
            _worker.TargetObject?.CancelInteraction();
            _worker.Speed = _worker.RunSpeed;
            _worker.SetEffectByName(CMovingCharacter.ParticleEffects.SCARED, true);
            _worker.Animator.SetBool(IsScared, true);
            // IdleState turns this flag into a delivery to the base drop point for any bag.
            _worker.WasScaredRecently = true;
            GameController.Instance.GetSoundManager().PlayOneShotSound("worker_scared");
        }

        /// <summary>
        /// Undoes the animator bool and particle effect set on enter.
        /// </summary>
        public override void OnStateExit()
        {
            _worker.Animator.SetBool(IsScared, false);
            _worker.SetEffectByName(CMovingCharacter.ParticleEffects.SCARED, false);
        }
    }
}
