/*
 * Builds the token and attestation pair used to unlock a limited access feature for a package. The
 * token is a truncated SHA-256 hash of the feature id, key and package family name joined by '!'.
 * The attestation embeds the publisher id, taken from the text after the last underscore of the
 * family name.
 */
using System.Security.Cryptography;
using System.Text;

namespace QuareFen.Windows;

internal static class TaskbarPinFeature
{
	private const int TokenByteLength = 16;

	public static (string Token, string Attestation) Create(string featureId, string featureKey, string packageFamilyName)
	{
		if (string.IsNullOrEmpty(featureId))
		{
			throw new ArgumentException("Feature ID is required.", nameof(featureId));
		}

		if (string.IsNullOrEmpty(packageFamilyName))
		{
			throw new ArgumentException("Package family name is required.", nameof(packageFamilyName));
		}

		var token = ComputeToken(featureId, featureKey, packageFamilyName);
		var attestation = BuildAttestation(featureId, packageFamilyName);

		return (token, attestation);
	}

	private static string ComputeToken(string featureId, string featureKey, string packageFamilyName)
	{
		var combined = $"{featureId}!{featureKey}!{packageFamilyName}";
		var hash = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(combined));
		// Only the first 16 of the 32 hash bytes are encoded, giving a 24-character base64 string
		// that ends in "==".
		return Convert.ToBase64String(hash, 0, TokenByteLength);
	}

	private static string BuildAttestation(string featureId, string packageFamilyName)
	{
		var publisherId = ExtractPublisherId(packageFamilyName);
		return $"{publisherId} has registered their use of {featureId} with Microsoft and agrees to the terms of use.";
	}

	private static string ExtractPublisherId(string packageFamilyName)
	{
		var lastUnderscore = packageFamilyName.LastIndexOf('_');

		if (lastUnderscore < 0 || lastUnderscore == packageFamilyName.Length - 1)
		{
			throw new ArgumentException("Package family name must be in the form '<name>_<publisherId>'.", nameof(packageFamilyName));
		}

		// For "App.Name_pub123" this yields "pub123". "App.Name" and "App.Name_" throw above.
		return packageFamilyName[(lastUnderscore + 1)..];
	}
}
