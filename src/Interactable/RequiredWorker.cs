using System;
using game;

namespace Interactable
{
    /// <summary>
    /// One worker a stage needs, and the animation it plays while working there.
    /// </summary>
    [Serializable]
    public class RequiredWorker
    {
        public E_PEOPLE_TYPE WorkerType;
        public string Animation;
    }
}
