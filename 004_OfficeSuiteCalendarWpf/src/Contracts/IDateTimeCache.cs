/*
 * A read-only indexer that returns a value of T for a given day.
 */
using System;

namespace OfficeSuite.Calendar.Wpf.Contracts
{
    public interface IDateTimeCache<T>
    {
        T this[DateTime day] { get; }
    }
}
