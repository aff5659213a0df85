using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace OfficeSuite.BrivoVia.Data
{
	/// <summary>
	/// The service's verdict on an e-mail address: Type is "valid", "invalid", "suggestion" or
	/// "doubleCheckWithUser"; Suggestion carries the proposed address.
	/// </summary>
	[Serializable]
	public class ValidateEmailData
	{
		[JsonPropertyName("type")]
		public string Type { get; set; }

		[JsonPropertyName("suggestion")]
		public string Suggestion { get; set; }
	}

	/// <summary>
	/// Which ways of signing in an identity already has.
	/// </summary>
	[Serializable]
	public class IdentityInfo
	{
		[JsonPropertyName("custom")]
		public bool Custom { get; set; }

		[JsonPropertyName("facebook")]
		public bool Facebook { get; set; }

		[JsonPropertyName("google")]
		public bool Google { get; set; }

		[JsonPropertyName("verified")]
		public bool Verified { get; set; }
	}

	[Serializable]
	public class ReviewLinkResult
	{
		[JsonPropertyName("url")]
		public string Url { get; set; }
	}

	/// <summary>
	/// ReviewExists is null when the service's answer leaves it out.
	/// </summary>
	[Serializable]
	public class UserReviewResult
	{
		[JsonPropertyName("provider")]
		public string Provider { get; set; }

		[JsonPropertyName("reviewExists")]
		public bool? ReviewExists { get; set; }
	}

	[Serializable]
	public class CelloJwtResult
	{
		[JsonPropertyName("jwt")]
		public string Jwt { get; set; }

		[JsonPropertyName("productId")]
		public string ProductId { get; set; }
	}

	/// <summary>
	/// One collaborator's session on a shared file, signed by the file's session.
	/// </summary>
	[Serializable]
	public class AccountDeviceInfoRequestItem
	{
		[JsonPropertyName("accountId")]
		public string AccountId { get; set; }

		[JsonPropertyName("deviceId")]
		public string DeviceId { get; set; }

		[JsonPropertyName("sessionId")]
		public string SessionId { get; set; }

		[JsonPropertyName("signature")]
		public string Signature { get; set; }
	}

	[Serializable]
	public class AccountDeviceInfo
	{
		[JsonPropertyName("accountId")]
		public string AccountId { get; set; }

		[JsonPropertyName("deviceId")]
		public string DeviceId { get; set; }

		[JsonPropertyName("sessionId")]
		public string SessionId { get; set; }

		[JsonPropertyName("accountInfo")]
		public AccountInfo AccountInfo { get; set; }
	}

	/// <summary>
	/// How a collaborator is shown: initials, name, e-mail and photo.
	/// </summary>
	[Serializable]
	public class AccountInfo
	{
		[JsonPropertyName("initials")]
		public string Initials { get; set; }

		[JsonPropertyName("fullName")]
		public string FullName { get; set; }

		[JsonPropertyName("email")]
		public string Email { get; set; }

		[JsonPropertyName("photoUrl")]
		public string PhotoUrl { get; set; }
	}

	/// <summary>
	/// A product bought through a sales channel (a store or a partner) and tied to the account.
	/// </summary>
	[Serializable]
	public class ChannelProductActivation
	{
		[JsonPropertyName("channel")]
		public string Channel { get; set; }

		[JsonPropertyName("rateProductUrl")]
		public string RateProductUrl { get; set; }
	}

	[Serializable]
	public class KeyValidationResponse
	{
		[JsonPropertyName("status")]
		public KeyStatus Status { get; set; }
	}

	/// <summary>
	/// Links an activation key with the features the running product asks for.
	/// </summary>
	[Serializable]
	public class SubscriptionWithKeyRequest
	{
		[JsonPropertyName("subscriptionKey")]
		public string SubscriptionKey { get; set; }

		[JsonPropertyName("features")]
		public IEnumerable<string> Features { get; set; }
	}

	/// <summary>
	/// A store subscription named by the store's product id, its in-app and the purchase.
	/// </summary>
	[Serializable]
	public class MicrosoftStoreSubscriptionInfo
	{
		public MicrosoftStoreSubscriptionInfo(string storeId, string inAppId, string customerPurchaseStoreId)
		{
			StoreId = storeId;
			InAppId = inAppId;
			CustomerPurchaseStoreId = customerPurchaseStoreId;
		}

		[JsonPropertyName("storeId")]
		public string StoreId { get; }

		[JsonPropertyName("inAppId")]
		public string InAppId { get; }

		[JsonPropertyName("customerPurchaseStoreId")]
		public string CustomerPurchaseStoreId { get; }
	}
}
