/*
 * Builds display strings for occurrence details, joining parts with "; " in horizontal layouts and
 * with a new line in vertical ones.
 */
using System.Text;
using System.Windows.Controls;
using OfficeSuite.Organizer.Controls.ScheduleView.Extensions;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
	internal static class OccurrenceStringFactory
	{
		private const string horizontalSeparator = "; ";
		private static readonly string verticalSeparator = Environment.NewLine;

		private static string GetSeparator(Orientation orientation)
		{
			return orientation == Orientation.Horizontal ? horizontalSeparator : verticalSeparator;
		}

		public static string CreateOrganizerLocationString(string organizer, string location, Orientation orientation)
		{
			// Only the initial capacity is set here: the organizer's length, else the location's,
			// else 1. The builder grows as needed.
			var builder = new StringBuilder(organizer?.Length ?? location?.Length ?? 1);
			var separator = GetSeparator(orientation);

			// Location is appended before organizer, each with the separator chosen for the
			// orientation.
			builder.AppendIfNotEmptyWithSeparator(location, separator);
			builder.AppendIfNotEmptyWithSeparator(organizer, separator);

			return builder.ToString();
		}

		internal static string CreateSubjectString(string subject, bool addSeparator)
		{
			// A null or empty subject gives an empty string. Otherwise the subject is returned,
			// followed by "; " when addSeparator is set, whatever the orientation.
			return !string.IsNullOrEmpty(subject) ? addSeparator ? $"{subject}{horizontalSeparator}" : subject : string.Empty;
		}
	}
}
