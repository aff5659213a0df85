using System;
using System.Collections.Generic;

namespace Spreadsheet.MVVM
{
    /// <summary>
    /// Class that wraps all the operation involved when using a dependency property.
    /// Also can be used as a simple cache implementation.
    /// </summary>
    /// <typeparam name="T">The type of property that we are caching.</typeparam>
    internal class CachedDepProperty<T>
    {
        /// <summary>
        /// When false, reading Value first calls _provider, which is expected to fill the cache
        /// through SetValueNoNotify or Value.
        /// </summary>
        private bool _valid;
        private Action<string> _notifier;
        private T _cache;
        private string _propName;
        private readonly Action _provider;

        internal T Value 
        {
            // The provider does not mark the value valid itself; if it never sets a value, it runs
            // again on every read.
            get { if (!this._valid) { _provider?.Invoke(); }
                return _cache; }
            set { if(SetValueNoNotify(value)) { _notifier?.Invoke(_propName); } }
        }

        internal void Invalidate()
        {
            _valid = false;
            _notifier?.Invoke(_propName);
        }

        /// <summary>
        /// Returns true when the value changed or the cache was invalid, so the first set after
        /// Invalidate notifies even with an equal value.
        /// </summary>
        internal bool SetValueNoNotify(T value)
        {
            bool notification = !this._valid;
            this._valid = true;
            if (!EqualityComparer<T>.Default.Equals(_cache, value))
            {
                _cache = value;
                _valid = true;
                notification = true;
            }
            return notification;
        }

        internal CachedDepProperty(T initialValue, Action provider, Action<string> notifier, string propertyName, bool valid = false)
        {
            this._cache = initialValue;
            this._provider = provider;
            this._notifier = notifier;
            this._propName = propertyName;
            this._valid = valid;
        }
    }

    /// <summary>
    /// Class that wraps all the operation involved when using a non-dependency property.
    /// Also can be used as a simple cache implementation.
    /// </summary>
    /// <typeparam name="T">The type of property that we are caching.</typeparam>
    public class CachedProperty<T>
    {
        private bool _valid;
        private T _cache;
        private readonly Action _provider;

        /// <summary>
        /// Unlike CachedDepProperty, reading marks the cache valid after the provider runs, so the
        /// provider runs at most once per invalidation.
        /// </summary>
        internal T Value { get { if (!this._valid) { _provider.Invoke(); _valid = true; } return _cache; } set { _cache = value; _valid = true; } }

        internal void Invalidate()
        {
            _valid = false;
        }

        /// <summary>
        /// Runs the given action after invalidating, for a notification or refresh step.
        /// </summary>
        internal void Invalidate(Action a)
        {
            _valid = false;
            a.Invoke();
        }

        public CachedProperty(T initialValue, Action provider, bool valid= false)
        {
            this._valid = valid;
            this._cache = initialValue;
            this._provider = provider; 
        }
    }
}
