/*
 * Supplies the messaging sender ID from the Firebase web app configuration.
 */
using Firebase.Cloud.Messaging.Components.GcmDriver;

namespace MiraLor.Firebase;
public class FirebaseSenderId : ISenderId
{
	public string SenderId => AppConfiguration.FirebaseWebAppConfig.MessagingSenderId;
}
