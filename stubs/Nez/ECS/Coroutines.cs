// Stand-in for Nez (no registry serves it): coroutines, timers and a small event emitter.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Nez
{
    public interface ICoroutine
    {
        void Stop();
    }

    public static class Coroutine
    {
        /// <summary>Yielded from a coroutine, pauses it for the given seconds of scaled time.</summary>
        public static object WaitForSeconds(float seconds) => new WaitForSecondsYield(seconds);

        internal class WaitForSecondsYield
        {
            public float WaitTime;

            public WaitForSecondsYield(float seconds) => WaitTime = seconds;
        }
    }

    /// <summary>
    /// Steps each coroutine once a frame. A coroutine may yield null (next frame),
    /// Coroutine.WaitForSeconds, another coroutine (waits for it to end) or an IEnumerator (runs it nested).
    /// </summary>
    public class CoroutineManager : GlobalManager
    {
        class CoroutineImpl : ICoroutine
        {
            public readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
            public float WaitTimer;
            public CoroutineImpl WaitForCoroutine;
            public bool IsDone;

            public void Stop() => IsDone = true;
        }

        readonly List<CoroutineImpl> _coroutines = new List<CoroutineImpl>();
        readonly List<CoroutineImpl> _toAdd = new List<CoroutineImpl>();

        public ICoroutine StartCoroutine(IEnumerator enumerator)
        {
            // A coroutine that ends before its first yield is still returned here, already marked
            // done and never added to the list; Nez returns null for such a coroutine instead.
            var coroutine = new CoroutineImpl();
            coroutine.Stack.Push(enumerator);
            // the coroutine runs to its first yield at once
            if (!Tick(coroutine))
                return coroutine;
            _toAdd.Add(coroutine);
            return coroutine;
        }

        public override void Update()
        {
            _coroutines.AddRange(_toAdd);
            _toAdd.Clear();
            for (var i = 0; i < _coroutines.Count; i++)
            {
                var coroutine = _coroutines[i];
                if (coroutine.IsDone)
                    continue;
                if (coroutine.WaitForCoroutine != null)
                {
                    if (!coroutine.WaitForCoroutine.IsDone)
                        continue;
                    coroutine.WaitForCoroutine = null;
                }
                if (coroutine.WaitTimer > 0)
                {
                    coroutine.WaitTimer -= Time.DeltaTime;
                    continue;
                }
                Tick(coroutine);
            }
            _coroutines.RemoveAll(c => c.IsDone);
        }

        /// <summary>Runs the coroutine to its next yield; false once it has ended.</summary>
        bool Tick(CoroutineImpl coroutine)
        {
            while (coroutine.Stack.Count > 0)
            {
                var top = coroutine.Stack.Peek();
                if (!top.MoveNext())
                {
                    coroutine.Stack.Pop();
                    continue;
                }
                switch (top.Current)
                {
                    case Coroutine.WaitForSecondsYield wait:
                        coroutine.WaitTimer = wait.WaitTime;
                        return true;
                    case CoroutineImpl other:
                        coroutine.WaitForCoroutine = other;
                        return true;
                    case IEnumerator nested:
                        coroutine.Stack.Push(nested);
                        continue;
                    default:
                        return true;
                }
            }
            coroutine.IsDone = true;
            return false;
        }
    }

    public interface ITimer
    {
        object Context { get; }
        void Stop();
    }

    public class TimerManager : GlobalManager
    {
        class Timer : ITimer
        {
            public object Context { get; set; }
            public float TimeInSeconds;
            public bool Repeats;
            public Action<ITimer> OnTime;
            public float Elapsed;
            public bool IsDone;

            public void Stop() => IsDone = true;
        }

        readonly List<Timer> _timers = new List<Timer>();

        public ITimer Schedule(float timeInSeconds, bool repeats, object context, Action<ITimer> onTime)
        {
            var timer = new Timer { TimeInSeconds = timeInSeconds, Repeats = repeats, Context = context, OnTime = onTime };
            _timers.Add(timer);
            return timer;
        }

        public override void Update()
        {
            for (var i = 0; i < _timers.Count; i++)
            {
                var timer = _timers[i];
                if (timer.IsDone)
                    continue;
                timer.Elapsed += Time.DeltaTime;
                if (timer.Elapsed < timer.TimeInSeconds)
                    continue;
                timer.OnTime(timer);
                if (timer.Repeats)
                    timer.Elapsed = 0f;
                else
                    timer.IsDone = true;
            }
            _timers.RemoveAll(t => t.IsDone);
        }
    }
}

namespace Nez.Systems
{
    public class Emitter<T>
    {
        readonly Dictionary<T, List<Action>> _observers = new Dictionary<T, List<Action>>();

        public void AddObserver(T eventType, Action handler)
        {
            if (!_observers.TryGetValue(eventType, out var list))
                _observers[eventType] = list = new List<Action>();
            list.Add(handler);
        }

        public void RemoveObserver(T eventType, Action handler)
        {
            if (_observers.TryGetValue(eventType, out var list))
                list.Remove(handler);
        }

        public void Emit(T eventType)
        {
            if (_observers.TryGetValue(eventType, out var list))
                foreach (var handler in list.ToArray())
                    handler();
        }
    }
}
