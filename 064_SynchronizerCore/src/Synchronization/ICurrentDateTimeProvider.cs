/*
 * Returns the current UTC time through an interface, so the clock can be replaced.
 */
using System;

namespace Synchronizer.Core.Synchronization
{
    public interface ICurrentDateTimeProvider
    {
        DateTime UtcNow();
    }
}
