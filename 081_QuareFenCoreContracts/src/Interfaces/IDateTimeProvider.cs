using System;

namespace QuareFen.Core.Contracts.Interfaces
{
    /// <summary>
    /// Provides the current system time.
    /// </summary>
    public interface IDateTimeProvider
    {
        /// <summary>
        /// Gets the current Coordinated Universal Time (UTC) based on the system's clock.
        /// </summary>
        /// <remarks>
        /// Use <see cref="UtcNow"/> when precise global time is required, such as for logging, distributed systems, or cross-time zone scheduling.
        /// </remarks>
        DateTime UtcNow { get; }

        /// <summary>
        /// Gets the current local date and time, taking into account the system's local time zone settings.
        /// </summary>
        /// <remarks>
        /// Use <see cref="Now"/> when displaying or using time that should match the user's local regional clock.
        /// </remarks>
        DateTime Now { get; }

        /// <summary>
        /// Gets the current local date without time.
        /// </summary>
        /// <remarks>
        /// Equivalent to <c>Now.Date</c>, this property is useful when only the date is needed.
        /// </remarks>
        DateTime Today { get; }
    }
}
