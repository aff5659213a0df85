/*
 * Holds an immutable start and end with inclusive containment, an overlap test and value equality
 * on both ends. The constructor asserts start <= end through DebugHelper, while Intersects checks
 * the order again and throws InvalidDateRangeException.
 */
using System;
using QuareFen.Diagnostics;

namespace OfficeSuite.Calendar.Controls.Timeline
{
    public class DateTimePeriod : IEquatable<DateTimePeriod>
    {
        public DateTimePeriod(DateTime start, DateTime end)
        {
            DebugHelper.AssertWithoutMessage(start <= end);

            Start = start;
            End = end;
        }

        public DateTime Start { get; }

        public DateTime End { get; }

        public TimeSpan Interval => End - Start;

        public bool Contains(DateTime dateTime)
        {
            return dateTime >= Start && dateTime <= End;
        }

        /// <summary>
        /// A zero-length period never intersects, and periods that only touch, such as 08:00-10:00
        /// and 10:00-12:00, do not intersect either; a shared start or a shared end counts as
        /// overlap.
        /// </summary>
        public bool Intersects(DateTimePeriod test)
        {
            if (Start > End || test.Start > test.End)
            {
                throw new InvalidDateRangeException();
            }

            if (Start == End || test.Start == test.End)
            {
                return false;
            }

            if (Start == test.Start || End == test.End)
            {
                return true;
            }

            if (Start < test.Start)
            {
                if (End > test.Start && End < test.End)
                {
                    return true;
                }

                if (End > test.End)
                {
                    return true;
                }
            }
            else
            {
                if (test.End > Start && test.End < End)
                {
                    return true;
                }

                if (test.End > End)
                {
                    return true;
                }
            }

            return false;
        }

        public bool Equals(DateTimePeriod other)
        {
            // other != null is a reference comparison, since the type defines no == operator.
            return other != null && Start == other.Start && End == other.End;
        }

        public override bool Equals(object obj)
        {
            bool equals = false;

            var half = obj as DateTimePeriod;
            if (half != null)
            {
                equals = Equals(half);
            }

            return equals;
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiply-and-add hash wrap on overflow; because it uses both
            // Start and End, equal periods hash alike.
            unchecked
            {
                return (17 * 23 + Start.GetHashCode()) * 23 + End.GetHashCode();
            }
        }
    }

    /// <summary>
    /// Thrown by Intersects for an inverted period, with the usual three exception constructors.
    /// </summary>
    [Serializable]
    class InvalidDateRangeException : System.Exception
    {
        public InvalidDateRangeException() { }
        public InvalidDateRangeException(string message) : base(message) { }
        public InvalidDateRangeException(string message, System.Exception innerException) : base(message, innerException) { }
    }
}
