/*
 * Immutable value describing a repository change as an action plus old and new item sequences,
 * with a null sequence replaced by a shared empty array so consumers can enumerate without null
 * checks.
 */
using Synchronizer.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Synchronizer.Storage.Repository
{
    public struct RepositoryNotification<T>
    {
        private static readonly IEnumerable<T> EmptyCollection = new T[0];

        public RepositoryNotification(ActionType action, IEnumerable<T> oldItems, IEnumerable<T> newItems)
        {
            Action = action;
            OldItems = oldItems ?? EmptyCollection;
            NewItems = newItems ?? EmptyCollection;
        }

        public ActionType Action { get; }

        public IEnumerable<T> NewItems { get; }

        public IEnumerable<T> OldItems { get; }

        /// <summary>
        /// Enumerates both sequences to count them.
        /// </summary>
        public override string ToString() => $"[{Action}] oldCount: {OldItems.Count()}, newCount: {NewItems.Count()}";
    }
}
