using System;
using UnityEngine;

namespace game
{
    public static class MonoBehaviourExtensions
    {
        /// <summary>
        /// Runs the action after `delay` seconds on the behaviour's coroutines, so it stops with the object.
        /// </summary>
        public static Coroutine ExecAfterDelay(this MonoBehaviour behaviour, Action action, float delay)
        {
            return behaviour.StartCoroutine(CommonIncludes.DoAfterSeconds(delay, action));
        }
    }
}
