using System;
using System.Collections.Generic;

namespace BackOfficeSDK
{
    /// <summary>
    /// Runs its callbacks in the order they were added; one added after Resolve runs at once. Only
    /// the first Resolve counts.
    /// </summary>
    internal class Promise : IPromise
    {
        private readonly List<Action> _callbacks = new List<Action>();
        private bool _isResolved;

        public IPromise Done(Action callback)
        {
            if (_isResolved)
            {
                callback();
            }
            else
            {
                _callbacks.Add(callback);
            }
            return this;
        }

        public void Resolve()
        {
            if (_isResolved)
            {
                return;
            }
            _isResolved = true;

            var callbacks = _callbacks.ToArray();
            _callbacks.Clear();
            foreach (var callback in callbacks)
            {
                callback();
            }
        }
    }

    /// <summary>
    /// Done(Action) and Done(Action&lt;T&gt;) share one queue, so both kinds run in the order added.
    /// There is no parameterless Resolve, so Resolve as a method group is always an Action&lt;T&gt;.
    /// </summary>
    internal class Promise<T> : IPromise<T>
    {
        private readonly List<Action<T>> _callbacks = new List<Action<T>>();
        private bool _isResolved;
        private T _value;

        public IPromise Done(Action callback)
        {
            return Done(value => callback());
        }

        public IPromise<T> Done(Action<T> callback)
        {
            if (_isResolved)
            {
                callback(_value);
            }
            else
            {
                _callbacks.Add(callback);
            }
            return this;
        }

        public void Resolve(T value)
        {
            if (_isResolved)
            {
                return;
            }
            _isResolved = true;
            _value = value;

            var callbacks = _callbacks.ToArray();
            _callbacks.Clear();
            foreach (var callback in callbacks)
            {
                callback(value);
            }
        }
    }
}
