/*
 * Fires when TargetHint completes, which lets tutorial hints be chained.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace game
{
    public class HintShownEventTrigger : GameEventTrigger
    {
        public CTutorialHint TargetHint;

        public override void Init()
        {
            TargetHint.OnHintCompletedEvent.AddListener(Trigger);
        }

    }
}
