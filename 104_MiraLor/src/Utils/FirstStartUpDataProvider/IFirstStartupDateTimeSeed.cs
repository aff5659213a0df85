using System;

namespace MiraLor.Utils.FirstStartUpDataProvider
{
    /// <summary>
    /// Utility that provides a persistent UTC timestamp used to seed document edit time transfer entries.
    /// </summary>
    public interface IFirstStartupDateTimeSeed
    {
        /// <summary>
        /// Gets seed timestamp in UTC.
        /// Retrieves the persisted first-startup timestamp or generates a unique one and stores it for subsequent launches.
        /// </summary>
        /// <returns>UTC DateTime representing the first startup time.</returns>
        DateTime GetUtc();
    }
}
