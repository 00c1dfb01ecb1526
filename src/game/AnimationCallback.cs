using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;

namespace game
{
    /// <summary>
    /// Passes an animation event of the clip on this object's Animator to listeners in code.
    /// </summary>
    public class AnimationCallback : MonoBehaviour
    {
        public UnityEvent CallbackEvent = new UnityEvent();

        // Animation event.
        [UsedImplicitly]
        public void Callback()
        {
            CallbackEvent.Invoke();
        }
    }
}
