/*
 * Read-only properties hold a device id, security token, private key and authentication secret;
 * the byte arrays are kept as passed, and nothing is validated.
 */
namespace Firebase.Cloud.Messaging.Components.GcmDriver
{
	public class Credentials
	{
		public Credentials(ulong androidId, ulong securityToken, byte[] privateKey, byte[] authenticationSecret)
		{
			AndroidId = androidId;
			SecurityToken = securityToken;
			PrivateKey = privateKey;
			AuthenticationSecret = authenticationSecret;
		}

		public ulong AndroidId { get; }

		public ulong SecurityToken { get; } // unique secret

		public byte[] PrivateKey { get; }

		public byte[] AuthenticationSecret { get; }
	}
}
