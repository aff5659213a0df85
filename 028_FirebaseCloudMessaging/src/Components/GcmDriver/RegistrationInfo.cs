/*
 * Stored registration record that rejects a null app id or key, a zero device id or security
 * token, and a non-UTC timestamp at construction.
 */
using System;

namespace Firebase.Cloud.Messaging.Components.GcmDriver
{
	public class RegistrationInfo
	{
		public RegistrationInfo(string appId, ulong androidId, ulong securityToken, string authorizedEntity, byte[] privateKey, byte[] authenticationSecret, DateTime lastValidatedUtc)
		{
			AppId = appId ?? throw new ArgumentNullException(nameof(appId));

			if (androidId == 0)
			{
				throw new ArgumentException("No androidId");
			}

			AndroidId = androidId;

			if (securityToken == 0)
			{
				throw new ArgumentException("No securityToken");
			}

			SecurityToken = securityToken;
			// Not null-checked, unlike the other reference arguments.
			AuthorizedEntity = authorizedEntity;

			PrivateKey = privateKey ?? throw new ArgumentNullException(nameof(privateKey));
			AuthenticationSecret = authenticationSecret ?? throw new ArgumentNullException(nameof(authenticationSecret));

			// DateTime.Now carries Local kind and is rejected; SaveRegistration passes
			// DateTime.UtcNow.
			if (lastValidatedUtc.Kind != DateTimeKind.Utc)
			{
				throw new ArgumentException($"{nameof(lastValidatedUtc)} should be UTC kind");
			}

			// Only the constructor checks the kind; the public setter accepts any DateTime.
			LastValidatedUtc = lastValidatedUtc;
		}

		// Sometimes client update registrations, but doesn`t use it at once,
		// so it has to be checked in case of failed connection
		public DateTime LastValidatedUtc { get; set; }
		public string AppId { get; }
		public ulong AndroidId { get; } // always positive
		public ulong SecurityToken { get; } // always positive
		public byte[] PrivateKey { get; }
		public byte[] AuthenticationSecret { get; }
		public string AuthorizedEntity { get; }
	}
}
