// Stand-in for Portable.System.DateTimeOnly (the package, which no registry here serves): TimeOnly for the .NET Framework,
// as Ical.Net's netstandard2.0 build asks for it; only the members that the suite and Ical.Net call.
namespace System
{
    /// <summary>
    /// A time of day from 00:00 up to, not including, 24:00, for the .NET Framework, which lacks
    /// this type. Held as ticks since midnight.
    /// </summary>
    public readonly struct TimeOnly : IEquatable<TimeOnly>
    {
        private readonly long ticks;

        public TimeOnly(long ticks)
        {
            this.ticks = ticks;
        }

        public static TimeOnly MinValue => new TimeOnly(0);

        public static TimeOnly MaxValue => new TimeOnly(TimeSpan.TicksPerDay - 1);

        public TimeOnly(int hour, int minute)
            : this(hour, minute, 0)
        {
        }

        public TimeOnly(int hour, int minute, int second)
            : this(new TimeSpan(hour, minute, second).Ticks)
        {
        }

        public long Ticks => ticks;

        public int Hour => ToTimeSpan().Hours;

        public int Minute => ToTimeSpan().Minutes;

        public int Second => ToTimeSpan().Seconds;

        public static TimeOnly FromDateTime(DateTime dateTime) => new TimeOnly(dateTime.TimeOfDay.Ticks);

        /// <summary>
        /// Throws ArgumentOutOfRangeException for a negative span or one of a day or more.
        /// </summary>
        public static TimeOnly FromTimeSpan(TimeSpan timeSpan)
        {
            if (timeSpan.Ticks < 0 || timeSpan.Ticks >= TimeSpan.TicksPerDay)
            {
                throw new ArgumentOutOfRangeException(nameof(timeSpan));
            }

            return new TimeOnly(timeSpan.Ticks);
        }

        public TimeSpan ToTimeSpan() => new TimeSpan(ticks);

        public bool Equals(TimeOnly other) => ticks == other.ticks;

        public override bool Equals(object obj) => obj is TimeOnly other && Equals(other);

        public override int GetHashCode() => ticks.GetHashCode();

        public static bool operator ==(TimeOnly left, TimeOnly right) => left.ticks == right.ticks;

        public static bool operator !=(TimeOnly left, TimeOnly right) => left.ticks != right.ticks;
    }
}
