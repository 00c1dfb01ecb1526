/*
 * Carries a worker to a goblin base and hands it over as a captive. Entry cancels the worker's
 * interaction, stops it and unregisters it from the unit controller. Tick then flies the worker to
 * the base over one second while spinning it, hides it and adds it to the base. Exit registers the
 * worker again.
 */
using System.Collections;
using UnityEngine;

namespace game
{
    public class CapturedByGoblinState : BaseState
    {
        private readonly CWorker _worker;
        private readonly GoblinBase _goblinBase;

        public override System.Type Type => typeof(CapturedByGoblinState);

        public CapturedByGoblinState(CWorker worker, GoblinBase goblinBase)
        {
            _worker = worker;
            _goblinBase = goblinBase;
        }

        public override IEnumerator Tick()
        {
            Vector3 fromRotation = _worker.transform.rotation.eulerAngles;

            Vector3 basePos = _goblinBase.transform.position;
            Vector3 fromPos = _worker.transform.position;
            float elapsedTime = 0;
            // The flight lasts one second. elapsedTime / flyTimer runs from 0 to just past 1, and
            // Vector3.Lerp clamps that overshoot to the base position.
            float flyTimer = 1;
            while (elapsedTime < flyTimer)
            {
                elapsedTime += Time.deltaTime;
                var pos = Vector3.Lerp(fromPos, basePos, elapsedTime / flyTimer);
                _worker.SetCurrentPosition(pos);

                // Spins 1500 degrees over the flight, a little over four turns. For example, at
                // half time the yaw is the start plus 750, which wraps modulo 360 to the start
                // plus 30.
                float yaw = Mathf.Lerp(fromRotation.y, fromRotation.y + 1500f, elapsedTime / flyTimer) % 360.0f;
                _worker.transform.rotation = Quaternion.Euler(fromRotation.x, yaw, fromRotation.z);
                yield return null;
            }

            // Puts back the rotation the worker had before the spin.
            _worker.transform.rotation = Quaternion.Euler(fromRotation);
            _worker.SetCurrentPosition(basePos);
            _worker.IsVisible = false;
            _goblinBase.AddCapturedWorker(_worker);
        }

        public override void OnStateEnter()
        {
            _worker.TargetObject?.CancelInteraction();
            _worker.StopMoving();
            CLevelController.Instance.GetUnitController().UnregisterWorker(_worker);
        }

        public override void OnStateExit()
        {
            CLevelController.Instance.GetUnitController().RegisterWorker(_worker);
        }
    }
}
