/*
 * Supplies per-day occurrence data for the range a calendar view shows, backed by an
 * OccurencesCache. Construction, setting VisibleRange to a new value and every dataset event from
 * the listener each trigger a full rebuild. A rebuild clears the cache, loads the occurrences for
 * the range asynchronously and then adds them. Bursts of cache updates are collapsed into single
 * DataChanged events, delivered on the synchronization context that was current at construction.
 */
using OfficeSuite.Calendar.Core.Messages;
using OfficeSuite.Calendar.Wpf.Contracts;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Controls.ScheduleView.Services;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using Prism.Mvvm;
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;

namespace OfficeSuite.Calendar.Wpf.Data
{
    public class VisibleRangeDataSource : BindableBase, IDateTimeCache<DayCacheItem>
    {
        private readonly IApplication application;
        private readonly IOccurrenceLoader occurrenceLoader;
        private readonly ICalendarDatasetEventListener calendarDatasetEventListener;

        DateTimeSpan visibleRange;
        public DateTimeSpan VisibleRange
        {
            get
            {
                return visibleRange;
            }

            set
            {
                // Assigning the same range again does not reload anything.
                if (visibleRange != value)
                {
                    visibleRange = value;
                    RebuildCache();
                }
            }
        }

        private readonly OccurencesCache cache = new OccurencesCache();

        private int rebuildVersion;

        public VisibleRangeDataSource(
            IApplication application,
            IOccurrenceLoader occurrenceLoader,
            ICalendarDatasetEventListener calendarDatasetEventListener)
        {
            this.application = application;
            this.occurrenceLoader = occurrenceLoader;
            this.calendarDatasetEventListener = calendarDatasetEventListener;

            // Updates that arrive within one 200 ms window produce a single DataChanged. Empty
            // windows are filtered out because the time-based buffer emits on every tick.
            Observable.FromEventPattern<EventHandler<EventArgs>, EventArgs>(h => cache.CacheUpdated += h, h => cache.CacheUpdated -= h)
                .Buffer(TimeSpan.FromMilliseconds(200))
                .Where((items) => items.Count > 0)
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe((_) =>
                    {
                        DataChanged?.Invoke(this, EventArgs.Empty);
                    });

            calendarDatasetEventListener.DatasetEvent += CalendarDatasetEventListener_DatasetEvent;
            RebuildCache();
        }

        private async void RebuildCache()
        {
            cache.ClearCache();
            // Each rebuild takes a new version number, and after the await only the rebuild that
            // is still the latest adds its results. Suppose a rebuild for range A is overtaken by
            // one for range B: A's load finishes holding version 1 while the field holds 2, so A's
            // occurrences are discarded.
            var version = Interlocked.Increment(ref rebuildVersion);

            // With no range set, as during construction, the cache is only cleared.
            if (VisibleRange != default)
            {
                var occurrences = await occurrenceLoader.LoadAsync(
                            DateOnly.FromDateTime(VisibleRange.Start),
                            DateOnly.FromDateTime(VisibleRange.End),
                            false,
                            false);
                if (version == Volatile.Read(ref rebuildVersion))
                {
                    AddToCache(occurrences);
                }
            }
        }

        private void AddToCache(System.Collections.Generic.IEnumerable<Occurrence> occurrences)
        {
            if (VisibleRange != default)
            {
                cache.Add(occurrences);
            }
        }

        private void RemoveFromCache(Occurrence occurence)
        {
            cache.Remove(occurence);
        }

        private void CalendarDatasetEventListener_DatasetEvent(object sender, System.Collections.Generic.List<CalendarEventDatasetAction> e)
        {
            RebuildCache();
        }

        /// <summary>
        /// Returns null when the day has no entry in the cache.
        /// </summary>
        public DayCacheItem this[DateTime day]
        {
            get
            {
                DayCacheItem result = null;

                if (cache != null)
                {
                    result = cache[day];
                }

                return result;
            }
        }

        public event EventHandler<EventArgs> DataChanged;
    }
}
