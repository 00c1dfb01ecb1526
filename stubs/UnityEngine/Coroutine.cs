// Stand-in for UnityEngine.Coroutine (Unity engine): one running coroutine and its nested enumerators.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour _owner;
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal bool _done;
        internal bool _waitEndOfFrame;
        private int _resumeFrame;
        private double _resumeTime;
        private Coroutine _waitCoroutine;
        private AsyncOperation _waitOperation;
        private List<Coroutine> _waiters;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _stack.Push(routine);
        }

        internal bool Ready(bool endOfFrame)
        {
            if (_done || endOfFrame != _waitEndOfFrame) return false;
            if (endOfFrame) return true;
            return Time.frameCount >= _resumeFrame && Time._time >= _resumeTime - 1e-5
                && (_waitCoroutine == null || _waitCoroutine._done)
                && (_waitOperation == null || _waitOperation.isDone);
        }

        internal void Stop()
        {
            _done = true;
            _owner._coroutines.Remove(this);
        }

        // Runs the routine to its next yield and records what it waits for.
        internal void Step()
        {
            _waitEndOfFrame = false;
            _waitCoroutine = null;
            _waitOperation = null;
            _resumeTime = 0;
            while (!_done)
            {
                var top = _stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (_done) return;
                if (!moved)
                {
                    _stack.Pop();
                    if (_stack.Count == 0)
                    {
                        Stop();
                        // A coroutine waiting for this one goes on in the same frame.
                        foreach (var w in _waiters ?? new List<Coroutine>())
                            if (w._waitCoroutine == this && !w._done) w.Step();
                        return;
                    }
                    continue;
                }
                switch (top.Current)
                {
                    case IEnumerator nested:
                        _stack.Push(nested);
                        continue;
                    case Coroutine other:
                        if (other._done) continue;
                        _waitCoroutine = other;
                        (other._waiters ??= new List<Coroutine>()).Add(this);
                        return;
                    case AsyncOperation op:
                        if (op.isDone) continue;
                        _waitOperation = op;
                        return;
                    case WaitForSeconds wait:
                        _resumeFrame = Time.frameCount + 1;
                        _resumeTime = Time._time + wait._seconds;
                        return;
                    case WaitForEndOfFrame _:
                        _waitEndOfFrame = true;
                        return;
                    default:
                        _resumeFrame = Time.frameCount + 1;
                        return;
                }
            }
        }
    }
}
