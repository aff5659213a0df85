using System;
using QuareFen.Core.Contracts.Interfaces;

namespace QuareFen
{
    /// <summary>
    /// The machine's clock.
    /// </summary>
    public class DateTimeProvider : IDateTimeProvider
    {
        public DateTime UtcNow => DateTime.UtcNow;
        public DateTime Now => DateTime.Now;
        public DateTime Today => DateTime.Today;
    }
}
