using System;
using System.Text.Json.Serialization;

namespace OfficeSuite.BrivoVia.Data
{
	/// <summary>
	/// The device's push token, as the account service's save-device-info takes it.
	/// </summary>
	[Serializable]
	public class FirebaseTokenPayload
	{
		[JsonPropertyName("firebaseToken")]
		public string FirebaseToken { get; set; }
	}
}
