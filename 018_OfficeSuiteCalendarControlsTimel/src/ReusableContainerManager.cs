/*
 * Pools reusable containers by key. ReusableContainerManager keeps a list of containers per key
 * plus a reverse map from container to key, and a taken container leaves both.
 * ReusableContainerManagerPair searches its own local pool first, falls back to a shared global
 * pool, and reports which pool supplied the container.
 */
using System.Collections.Generic;
using System.Linq;
using QuareFen.Diagnostics;

namespace OfficeSuite.Calendar.Controls.Timeline
{
    public class ReusableContainerManagerPair<TKey, T>
    {
        public ReusableContainerManager<TKey, T> LocalManager { get; }

        private readonly ReusableContainerManager<TKey, T> globalManager;

        public ReusableContainerManagerPair(ReusableContainerManager<TKey, T> globalManager)
        {
            this.globalManager = globalManager;
            LocalManager = new ReusableContainerManager<TKey, T>();
        }

        /// <summary>
        /// isFromLocal is true only when the local pool had a container for the key; a hit in the
        /// global pool leaves it false.
        /// </summary>
        public bool TryTakeContainer(TKey key, out T container, out bool isFromLocal)
        {
            bool containerFound = isFromLocal = LocalManager.TryTakeContainer(key, out container);
            if (!containerFound)
            {
                containerFound = globalManager.TryTakeContainer(key, out container);
            }

            return containerFound;
        }

        public bool TryTakeNext(out T container, out bool isFromLocal)
        {
            bool containerFound = isFromLocal = LocalManager.TryTakeNext(out container);
            if (!containerFound)
            {
                containerFound = globalManager.TryTakeNext(out container);
            }

            return containerFound;
        }
    }

    public class ReusableContainerManager<TKey, T>
    {
        /// <summary>
        /// The two maps must stay in step, and Add and Remove are the only methods that change
        /// them.
        /// </summary>
        private Dictionary<TKey, List<T>> containersCache = new Dictionary<TKey, List<T>>();
        private Dictionary<T, TKey> keyLookup = new Dictionary<T, TKey>();

        /// <summary>
        /// A container can be added only once, because Dictionary.Add on keyLookup throws
        /// ArgumentException for a duplicate.
        /// </summary>
        public void Add(TKey key, T container)
        {
            if (!containersCache.ContainsKey(key))
            {
                containersCache.Add(key, new List<T>());
            }

            containersCache[key].Add(container);

            keyLookup.Add(container, key);
        }

        /// <summary>
        /// Takes the most recently added container for the key, since PickContainer returns the
        /// list's last item. Remove drops the key once its list empties, so a key that is still
        /// present always has at least one container.
        /// </summary>
        public bool TryTakeContainer(TKey key, out T container)
        {
            bool foundContainer = false;
            container = default(T);

            if (containersCache.ContainsKey(key))
            {
                container = PickContainer(containersCache[key]);
                Remove(container);
                foundContainer = true;
            }

            return foundContainer;
        }

        /// <summary>
        /// Takes whichever container Values yields first, regardless of key; on an empty pool
        /// FirstOrDefault gives default and nothing is removed.
        /// </summary>
        public bool TryTakeNext(out T container)
        {
            container = Values.FirstOrDefault();
            if (container != null)
            {
                Remove(container);
            }

            return container != null;
        }

        /// <summary>
        /// A container not tracked in keyLookup is ignored.
        /// </summary>
        private void Remove(T item)
        {
            if (keyLookup.ContainsKey(item))
            {
                TKey key = keyLookup[item];
                if (containersCache.ContainsKey(key))
                {
                    List<T> containers = containersCache[key];
                    DebugHelper.AssertWithoutMessage(containers.Count > 0);
                    if (containers.Count == 1)
                    {
                        containersCache.Remove(key);
                        keyLookup.Remove(containers[0]);
                    }
                    else
                    {
                        containers.Remove(item);
                        keyLookup.Remove(item);
                    }
                }
            }
        }

        private bool ContainsKey(TKey key)
        {
            return containersCache.ContainsKey(key);
        }

        /// <summary>
        /// Lazily walks each key's list in turn, so the pool must not change while the sequence is
        /// being enumerated.
        /// </summary>
        public IEnumerable<T> Values
        {
            get
            {
                foreach (List<T> containers in containersCache.Values)
                {
                    foreach (T container in containers)
                    {
                        yield return container;
                    }
                }
            }
        }

        private T PickContainer(List<T> containers)
        {
            return containers.Last();
        }
    }
}
