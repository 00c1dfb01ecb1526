// Stand-in for UnityEngine.Events.UnityEventBase (Unity engine).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        private List<Delegate> _calls = new List<Delegate>();

        protected void AddCall(Delegate call)
        {
            if (call != null) _calls.Add(call);
        }

        protected void RemoveCall(Delegate call)
        {
            _calls.RemoveAll(c => c.Equals(call));
        }

        // A snapshot, so a listener may add or remove listeners while the event runs.
        protected Delegate[] Calls()
        {
            return _calls.ToArray();
        }

        public void RemoveAllListeners()
        {
            _calls.Clear();
        }
    }
}
