// Stand-in for the Unity engine (Coroutine, YieldInstruction, WaitForSeconds, WaitForEndOfFrame) and the scheduler that resumes coroutines each frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour _owner;
        internal string _methodName;
        internal IEnumerator _routine;
        internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal bool _done;
        internal double _resumeTime;
        internal bool _endOfFrame;
        internal Coroutine _waitFor;
        internal int _lastStepFrame = -1;

        internal Coroutine()
        {
        }
    }

    // Yields: null or any other value = next frame (after Update), WaitForSeconds = scaled time, WaitForEndOfFrame,
    // a nested IEnumerator (runs at once, the caller waits for its end) or a Coroutine (the caller waits for its end).
    internal static class Coroutines
    {
        internal static readonly List<Coroutine> _running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (!owner._gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine();
            coroutine._owner = owner;
            coroutine._methodName = methodName;
            coroutine._routine = routine;
            coroutine._stack.Push(routine);
            _running.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        private static void Finish(Coroutine coroutine)
        {
            coroutine._done = true;
            _running.Remove(coroutine);
        }

        private static void Step(Coroutine coroutine)
        {
            coroutine._lastStepFrame = Time.frameCount;
            coroutine._endOfFrame = false;
            coroutine._waitFor = null;
            coroutine._resumeTime = 0;
            while (!coroutine._done)
            {
                if (coroutine._stack.Count == 0)
                {
                    Finish(coroutine);
                    foreach (Coroutine waiting in _running.ToArray())
                    {
                        if (ReferenceEquals(waiting._waitFor, coroutine) && !OwnerGone(waiting))
                        {
                            Step(waiting);
                        }
                    }
                    return;
                }
                IEnumerator top = coroutine._stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(coroutine);
                    return;
                }
                if (coroutine._done)
                {
                    return;
                }
                if (!moved)
                {
                    coroutine._stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is WaitForSeconds)
                {
                    coroutine._resumeTime = Time._time + ((WaitForSeconds)current)._seconds;
                    return;
                }
                if (current is WaitForEndOfFrame)
                {
                    coroutine._endOfFrame = true;
                    return;
                }
                if (current is Coroutine)
                {
                    Coroutine other = (Coroutine)current;
                    if (other._done)
                    {
                        continue;
                    }
                    coroutine._waitFor = other;
                    return;
                }
                if (current is IEnumerator)
                {
                    coroutine._stack.Push((IEnumerator)current);
                    continue;
                }
                return;
            }
        }

        private static bool OwnerGone(Coroutine coroutine)
        {
            MonoBehaviour owner = coroutine._owner;
            return owner._destroyed || owner._gameObject._destroyed || !owner._gameObject.activeInHierarchy;
        }

        // After Update: everything not waiting for the end of the frame whose wait is over (once per frame).
        internal static void RunFrame()
        {
            foreach (Coroutine coroutine in _running.ToArray())
            {
                if (coroutine._done || coroutine._endOfFrame || coroutine._lastStepFrame == Time.frameCount)
                {
                    continue;
                }
                if (OwnerGone(coroutine))
                {
                    Finish(coroutine);
                    continue;
                }
                if (coroutine._waitFor != null && !coroutine._waitFor._done)
                {
                    continue;
                }
                if (coroutine._resumeTime > Time._time + 1e-6)
                {
                    continue;
                }
                Step(coroutine);
            }
        }

        internal static void RunEndOfFrame()
        {
            foreach (Coroutine coroutine in _running.ToArray())
            {
                if (coroutine._done || !coroutine._endOfFrame)
                {
                    continue;
                }
                if (OwnerGone(coroutine))
                {
                    Finish(coroutine);
                    continue;
                }
                Step(coroutine);
            }
        }

        internal static void Stop(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine coroutine in _running.ToArray())
            {
                if (ReferenceEquals(coroutine._owner, owner) && coroutine._methodName == methodName)
                {
                    Finish(coroutine);
                }
            }
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine coroutine in _running.ToArray())
            {
                if (ReferenceEquals(coroutine._owner, owner) && ReferenceEquals(coroutine._routine, routine))
                {
                    Finish(coroutine);
                }
            }
        }

        internal static void Stop(MonoBehaviour owner, Coroutine coroutine)
        {
            if (coroutine != null && ReferenceEquals(coroutine._owner, owner))
            {
                Finish(coroutine);
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            for (int i = _running.Count - 1; i >= 0; i--)
            {
                if (ReferenceEquals(_running[i]._owner, owner))
                {
                    Finish(_running[i]);
                }
            }
        }
    }
}
