/*
 * Worker state that flies the worker from its current spot to its home point over one second while
 * spinning it around the vertical axis. It then restores the starting rotation, turns the worker's
 * face and switches to IdleState. Entering the state makes the worker visible.
 */
using System.Collections;
using UnityEngine;

namespace game
{
    public class WorkerFreedFromCaveState : BaseState
    {
        private readonly CWorker _worker;
        
        public override System.Type Type => typeof(WorkerFreedFromCaveState);

        public WorkerFreedFromCaveState(CWorker worker)
        {
            _worker = worker;
        }
        
        public override IEnumerator Tick()
        {
            var fromRotation = _worker.transform.rotation.eulerAngles;
            var toPos = _worker.HomePoint.Position;
            var fromPos = _worker.transform.position;
            float flyTimer = 1f;

            float elapsedTime = 0;
            while (elapsedTime < flyTimer)
            {
                elapsedTime += Time.deltaTime;
                // Lerp clamps t to 1, so the last frame cannot overshoot even when elapsedTime
                // passes flyTimer.
                _worker.SetCurrentPosition(Vector3.Lerp(fromPos, toPos, (elapsedTime / flyTimer)));
                // 1500 degrees over one second is just over four turns. With a start of 0, half
                // time gives 750, or 30 after the modulo.
                float newY = Mathf.Lerp(fromRotation.y, fromRotation.y + 1500, (elapsedTime / flyTimer)) % 360;
                _worker.transform.rotation = Quaternion.Euler(fromRotation.x, newY, fromRotation.z);
                yield return null;
            }

            // The spin is discarded and the original orientation restored before the worker is
            // turned to face.
            _worker.transform.rotation = Quaternion.Euler(fromRotation);
            _worker.SetCurrentPosition(toPos);
            _worker.RotateFace();
            _worker.StateMachine.SetState(new IdleState(_worker));
        }

        public override void OnStateEnter()
        {
            _worker.IsVisible = true;
        }
    }
}
