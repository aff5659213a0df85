/*
 * Supplies the current UTC time through an interface rather than DateTime directly.
 */
using System;

namespace MiraLor.RecentFiles.Services
{
    internal interface IDateTimeProvider
    {
        DateTime UtcNow { get; }
    }
}
