/*
 * Supplies the fixed seven-day age after which GCMClient re-registers instead of reusing a stored
 * registration.
 */
using System;

namespace Firebase.Cloud.Messaging.Components.GcmDriver
{
	public class Features
	{
		private const int DefaultTokenInvalidationPeriod = 7; // Days

		public TimeSpan GetTokenInvalidationInterval()
		{
			return TimeSpan.FromDays(DefaultTokenInvalidationPeriod);
		}
	}
}
