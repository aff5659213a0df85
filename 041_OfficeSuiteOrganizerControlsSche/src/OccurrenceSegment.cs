/*
 * Represents the part of an occurrence that falls within a given time span. The constructor works
 * out whether that part holds the occurrence's own start or end. The Id combines the occurrence id
 * with the segment span. Equality and hashing cover the same fields, so equal segments work as
 * dictionary keys, as in the segment map.
 */
using System;
using System.Collections.Generic;

using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
	public class OccurrenceSegment : IHasDateTimeSpan, IEquatable<OccurrenceSegment>
	{
		public OccurrenceSegment(DateTimeSpan timeSpan, Occurrence occurrence)
		{
			Id = new OccurrenceSegmentId(occurrence.Id, timeSpan);
			Occurrence = occurrence;
			TimeSpan = timeSpan;
			// For example, take an occurrence from Monday 10:00 to Wednesday 12:00. A Monday 10:00
			// to Tuesday 00:00 segment holds the start, a Tuesday-only segment holds neither, and
			// a Wednesday segment ending at or after 12:00 holds the end.
			ContainsStartOfOccurrence = TimeSpan.Start <= Occurrence.TimeSpan.Start;
			ContainsEndOfOccurrence = TimeSpan.End >= Occurrence.TimeSpan.End;
		}

		public OccurrenceSegmentId Id { get; }

		public DateTimeSpan TimeSpan { get; }

		public Occurrence Occurrence { get; }

		public bool ContainsStartOfOccurrence { get; }

		public bool ContainsEndOfOccurrence { get; }

		public override bool Equals(object obj) => Equals(obj as OccurrenceSegment);

		public bool Equals(OccurrenceSegment other)
		{
			// Compares every field, including the span already inside Id. The Occurrence is
			// compared by its default equality.
			return other is not null && Id.Equals(other.Id)
							 && TimeSpan.Equals(other.TimeSpan)
							 && EqualityComparer<Occurrence>.Default.Equals(Occurrence, other.Occurrence)
							 && ContainsStartOfOccurrence == other.ContainsStartOfOccurrence
							 && ContainsEndOfOccurrence == other.ContainsEndOfOccurrence;
		}

		public override int GetHashCode()
		{
			// Hashes the same fields that Equals compares, so equal segments land in the same
			// bucket. The multiplications can overflow and wrap when arithmetic is unchecked.
			int hashCode = -581764727;
			hashCode = hashCode * -1521134295 + Id.GetHashCode();
			hashCode = hashCode * -1521134295 + TimeSpan.GetHashCode();
			hashCode = hashCode * -1521134295 + EqualityComparer<Occurrence>.Default.GetHashCode(Occurrence);
			hashCode = hashCode * -1521134295 + ContainsStartOfOccurrence.GetHashCode();
			hashCode = hashCode * -1521134295 + ContainsEndOfOccurrence.GetHashCode();
			return hashCode;
		}

		public override string ToString() => $"{Occurrence.Name}: Span: {TimeSpan}";

		public static bool operator ==(OccurrenceSegment left, OccurrenceSegment right) => EqualityComparer<OccurrenceSegment>.Default.Equals(left, right);

		public static bool operator !=(OccurrenceSegment left, OccurrenceSegment right) => !(left == right);
	}
}
