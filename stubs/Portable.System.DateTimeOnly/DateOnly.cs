// Stand-in for Portable.System.DateTimeOnly (the package, which no registry here serves): DateOnly for the .NET Framework,
// as Ical.Net's netstandard2.0 build asks for it; only the members that the suite and Ical.Net call.
namespace System
{
    /// <summary>
    /// A calendar date with no time of day, for the .NET Framework, which lacks this type.
    /// Held as the number of days since 1 January 0001.
    /// </summary>
    public readonly struct DateOnly : IEquatable<DateOnly>
    {
        private readonly int dayNumber;

        private DateOnly(int dayNumber)
        {
            this.dayNumber = dayNumber;
        }

        public DateOnly(int year, int month, int day)
            : this((int)(new DateTime(year, month, day).Ticks / TimeSpan.TicksPerDay))
        {
        }

        public static DateOnly MinValue => new DateOnly(0);

        public static DateOnly MaxValue => new DateOnly((int)(DateTime.MaxValue.Ticks / TimeSpan.TicksPerDay));

        public int DayNumber => dayNumber;

        public static DateOnly FromDayNumber(int dayNumber) => new DateOnly(dayNumber);

        public int Year => ToDateTime(default).Year;

        public int Month => ToDateTime(default).Month;

        public int Day => ToDateTime(default).Day;

        public DayOfWeek DayOfWeek => ToDateTime(default).DayOfWeek;

        public static DateOnly FromDateTime(DateTime dateTime) => new DateOnly((int)(dateTime.Ticks / TimeSpan.TicksPerDay));

        /// <summary>
        /// Throws ArgumentOutOfRangeException when the result falls outside MinValue..MaxValue.
        /// </summary>
        public DateOnly AddDays(int value)
        {
            long result = (long)dayNumber + value;
            if (result < MinValue.dayNumber || result > MaxValue.dayNumber)
            {
                throw new ArgumentOutOfRangeException(nameof(value));
            }

            return new DateOnly((int)result);
        }

        public DateOnly AddMonths(int value) => FromDateTime(ToDateTime(default).AddMonths(value));

        public DateOnly AddYears(int value) => FromDateTime(ToDateTime(default).AddYears(value));

        public string ToString(string format, IFormatProvider provider) => ToDateTime(default).ToString(format ?? "d", provider);

        public override string ToString() => ToString(null, null);

        public DateTime ToDateTime(TimeOnly time) => new DateTime(dayNumber * TimeSpan.TicksPerDay + time.Ticks);

        public bool Equals(DateOnly other) => dayNumber == other.dayNumber;

        public override bool Equals(object obj) => obj is DateOnly other && Equals(other);

        public override int GetHashCode() => dayNumber;

        public static bool operator ==(DateOnly left, DateOnly right) => left.dayNumber == right.dayNumber;

        public static bool operator !=(DateOnly left, DateOnly right) => left.dayNumber != right.dayNumber;
    }
}
