/*
 * Indexes calendar occurrences by day so a view can ask which component ids fall on a given date.
 * Add spreads each occurrence over every day it spans. It creates one DayCacheItem per date in
 * dateTimeIndex and files the same item objects under folder id and component id in
 * folderComponentIdIndex. Remove uses that second index to reach exactly the days of one
 * component. ClearCache always raises CacheUpdated, while Add and Remove raise it only when they
 * were given or removed something.
 */
using OfficeSuite.Organizer.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.Calendar.Wpf.Data
{
    internal class OccurencesCache
    {
        public event EventHandler<EventArgs> CacheUpdated;

        Dictionary<DateTime, DayCacheItem> dateTimeIndex = new Dictionary<DateTime, DayCacheItem>();
        /// <summary>
        /// Keyed by folder id, then component id, then day. The innermost dictionaries point at the
        /// same DayCacheItem objects held in dateTimeIndex, so a change made through one index
        /// shows through the other.
        /// </summary>
        Dictionary<ulong, Dictionary<string, Dictionary<DateTime, DayCacheItem>>> folderComponentIdIndex = new Dictionary<ulong, Dictionary<string, Dictionary<DateTime, DayCacheItem>>>();

        /// <summary>
        /// Returns null for a day with no cached item, instead of throwing as a plain dictionary
        /// lookup would.
        /// </summary>
        public DayCacheItem this[DateTime day]
        {
            get
            {
                DayCacheItem result = null;

                if (dateTimeIndex.ContainsKey(day))
                {
                    result = dateTimeIndex[day];
                }

                return result;
            }
        }

        public void ClearCache()
        {
            // Both indexes are replaced with new dictionaries instead of being cleared.
            // DayCacheItem objects handed out earlier keep their ids but can no longer be reached
            // through the cache.
            dateTimeIndex = new Dictionary<DateTime, DayCacheItem>();
            folderComponentIdIndex = new Dictionary<ulong, Dictionary<string, Dictionary<DateTime, DayCacheItem>>>();

            RaiseCacheUpdated();
        }

        private void RaiseCacheUpdated()
        {
            CacheUpdated?.Invoke(this, EventArgs.Empty);
        }

        public void Remove(Occurrence occurrence)
        {
            bool somethingChanged = false;

            ulong folderId = occurrence.FolderId;
            if (folderComponentIdIndex.ContainsKey(folderId))
            {
                string componentId = occurrence.ComponentId;
                if (!string.IsNullOrEmpty(componentId) &&
                    folderComponentIdIndex[folderId].ContainsKey(componentId))
                {
                    Dictionary<string, Dictionary<DateTime, DayCacheItem>> folderCompoentIndex = folderComponentIdIndex[folderId];
                    somethingChanged = true;

                    // Only the days recorded for this folder and component are touched, and each
                    // one loses the id. The DayCacheItem itself stays in dateTimeIndex even when
                    // its set becomes empty.
                    foreach (DayCacheItem cacheItem in folderCompoentIndex[componentId].Values)
                    {
                        cacheItem.UniqueIds.Remove(componentId);
                    }

                    folderCompoentIndex.Remove(componentId);
                }
            }

            if (somethingChanged)
            {
                RaiseCacheUpdated();
            }
        }

        public void Add(IEnumerable<Occurrence> occurrences)
        {
            foreach (Occurrence occurrence in occurrences)
            {
                int duration = occurrence.GetDurationDays();

                // For a start on day D and a duration of 3, days D, D+1 and D+2 are filed. A
                // duration of zero or less files nothing.
                for (int i = 0; i < duration; i++)
                {
                    DateTime day = occurrence.TimeSpan.Start.Date.AddDays(i);
                    Add(day, occurrence);
                }
            }

            // One notification per call, raised whenever the sequence is non-empty, even if no
            // occurrence in it spanned a day.
            int count = occurrences.Count();

            if (count > 0)
            {
                RaiseCacheUpdated();
            }
        }

        private void Add(DateTime date, Occurrence occurrence)
        {
            DayCacheItem day;
            if (dateTimeIndex.ContainsKey(date))
            {
                day = dateTimeIndex[date];
            }
            else
            {
                day = new DayCacheItem(date);
                dateTimeIndex.Add(date, day);
            }

            ulong folderId = occurrence.FolderId;
            string componentId = occurrence.ComponentId;

            day.UniqueIds.Add(componentId);

            if (!folderComponentIdIndex.ContainsKey(folderId))
            {
                folderComponentIdIndex.Add(folderId, new Dictionary<string, Dictionary<DateTime, DayCacheItem>>());
            }

            if (!folderComponentIdIndex[folderId].ContainsKey(componentId))
            {
                folderComponentIdIndex[folderId].Add(componentId, new Dictionary<DateTime, DayCacheItem>());
            }

            Dictionary<DateTime, DayCacheItem> componentIdIndex = folderComponentIdIndex[folderId][componentId];

            // An occurrence filed twice for the same day is recorded once here, just as the day's
            // id set keeps it once.
            if (!componentIdIndex.ContainsKey(day.Day))
            {
                componentIdIndex.Add(day.Day, day);
            }
        }
    }
}
