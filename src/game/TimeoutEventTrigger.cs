/*
 * Fires once Timeout seconds of frame time have passed, counted from when Update starts running.
 */
using UnityEngine;

namespace game
{
    public class TimeoutEventTrigger : GameEventTrigger
    {
        public float Timeout;

        private float _timePassed;

        private void Update()
        {
            _timePassed += Time.deltaTime;
            if (_timePassed >= Timeout)
            {
                // Called every frame after the timeout, but the IsTriggered guard in Trigger makes
                // it fire once.
                Trigger();
            }
        }
    }
}
