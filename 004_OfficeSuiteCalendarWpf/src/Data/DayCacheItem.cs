/*
 * Holds, for one calendar day, the set of component ids that have occurrences on it. Two items are
 * equal when their days are equal, whatever ids they hold, so hash collections can key them by
 * day.
 */
using OfficeSuite.Organizer.Common;
using Prism.Mvvm;
using System;
using System.Collections.Generic;

namespace OfficeSuite.Calendar.Wpf.Data
{
    public class DayCacheItem : BindableBase
    {
        public DayCacheItem(DateTime day)
        {
            Day = day;
        }

        private HashSet<string> uniqueIds;
        public HashSet<string> UniqueIds
        {
            get
            {
                // The set is created on first read, so HasOccurrencies on a fresh item returns
                // false instead of failing.
                if (uniqueIds == null)
                {
                    uniqueIds = new HashSet<string>();
                }

                return uniqueIds;
            }
        }

        public DateTime Day { get; }

        public bool HasOccurrencies
        {
            get
            {
                return UniqueIds.Count > 0;
            }
        }

        public override bool Equals(object obj)
        {
            return obj is DayCacheItem item &&
                   Day == item.Day;
        }

        public override int GetHashCode()
        {
            return 1561898021 + Day.GetHashCode();
        }
    }
}
