/*
 * Returns the system's current UTC time through IDateTimeProvider.
 */
using System;

namespace MiraLor.RecentFiles.Services
{
    internal class DateTimeProvider : IDateTimeProvider
    {
        public DateTime UtcNow => DateTime.UtcNow;
    }
}
