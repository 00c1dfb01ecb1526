/*
 * Fires only when ActivateTrigger is called from outside, for example from a UI event.
 */
using UnityEngine;
using UnityEngine.Events;

namespace game
{
    public class ManualEventTrigger : GameEventTrigger
    {
        public void ActivateTrigger()
        {
            Trigger();
        }
    }
}
