/*
 * Supplies the application server key as the sender ID for web push.
 */
using Firebase.Cloud.Messaging.Components.GcmDriver;

namespace MiraLor.Firebase;

public class WebPushClientConfiguration : ISenderId
{
	public string SenderId => AppConfiguration.ApplicationServerKey;
}
