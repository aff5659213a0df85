/*
 * Holds the promo notification switch and timing, and replaces a zero delay or frequency with a
 * default.
 */
namespace PDFEditor.Apps.Common.TagManager.Configurations
{
	public class LongTermFreeUserPromoNotificationConfiguration
	{
		public LongTermFreeUserPromoNotificationConfiguration(
			bool isEnabled,
			int notificationDelayDays,
			int notificationFrequencyDays)
		{
			// If value not fetched, use default
			IsEnabled = isEnabled;
			// A 0 delay becomes 7 and a 0 frequency becomes 5; any other value, negatives
			// included, is kept.
			NotificationDelayDays = notificationDelayDays != 0 ? notificationDelayDays : 7;
			NotificationFrequencyDays = notificationFrequencyDays != 0 ? notificationFrequencyDays : 5;
		}

		public bool IsEnabled { get; }
		public int NotificationDelayDays { get; }
		public int NotificationFrequencyDays { get; }
	}
}
