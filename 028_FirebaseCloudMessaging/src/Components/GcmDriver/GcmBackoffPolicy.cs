/*
 * Returns a new BackoffPolicy on each call, so callers never share an instance.
 */
using Firebase.Cloud.Messaging.Base;
using Firebase.Cloud.Messaging.Engine;

namespace Firebase.Cloud.Messaging.Components.GcmDriver
{
	public class GcmBackoffPolicy
	{
		public IBackoffPolicy GetPolicy()
		{
			return new BackoffPolicy();
		}
	}
}
