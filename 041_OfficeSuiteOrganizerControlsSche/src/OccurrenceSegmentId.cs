/*
 * Value key for a segment: an occurrence id paired with a segment span, equal when both parts are
 * equal.
 */
using System;
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
    public struct OccurrenceSegmentId : IEquatable<OccurrenceSegmentId>
    {
        private readonly OccurrenceId id;
        private readonly DateTimeSpan span;

        public OccurrenceSegmentId(OccurrenceId id, DateTimeSpan span)
        {
            this.id = id;
            this.span = span;
        }

        public override bool Equals(object obj)
        {
            return obj is OccurrenceSegmentId id && Equals(id);
        }

        public bool Equals(OccurrenceSegmentId other)
        {
            // The id is compared with its == operator and the span with Equals.
            return id == other.id &&
                   span.Equals(other.span);
        }

        public override int GetHashCode()
        {
            // Mixes both fields used by Equals, so equal keys always give equal hashes.
            int hashCode = 693819617;
            hashCode = hashCode * -1521134295 + id.GetHashCode();
            hashCode = hashCode * -1521134295 + span.GetHashCode();
            return hashCode;
        }

        public static bool operator ==(OccurrenceSegmentId left, OccurrenceSegmentId right) => left.Equals(right);

        public static bool operator !=(OccurrenceSegmentId left, OccurrenceSegmentId right) => !(left == right);
    }
}
