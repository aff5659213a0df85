/*
 * Supplies the FCM sender ID read from the application configuration.
 */
using Firebase.Cloud.Messaging.Components.GcmDriver;

namespace MiraLor.Firebase;
public class GcmClientConfiguration : ISenderId
{
	public string SenderId => AppConfiguration.FcmSenderId;
}
