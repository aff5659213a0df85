/*
 * Carries the outcome of an auto-discover attempt. The constructor is private, so instances come
 * only from the three factory methods. CreateSuccessful sets the server address and display name.
 * CreateFailed records an error, an optional untrusted certificate and an authentication flag.
 * CreateCancelled marks cancellation and leaves IsSuccessful false and Error empty.
 */
using OfficeSuite.Organizer.Common.DataTransfer;

namespace OfficeSuite.Mail.Common.DataTransfer;

public class AutoDiscoverResult
{
	private AutoDiscoverResult() { }

	public bool IsSuccessful { get; private set; }
	public string Error { get; private set; } = string.Empty;

	/// <summary>
	/// Derived from the certificate rather than stored, so only CreateFailed given a non-null
	/// certificate makes it true.
	/// </summary>
	public bool IsUntrustedCertificate => UntrustedCertificate != null;

	public CertificateInfo UntrustedCertificate { get; private set; }
	public bool IsCanceled { get; private set; }

	public bool IsAuthenticationError { get; private set; }
	public string ServerAddress { get; private set; }
	public string DisplayName { get; private set; }

	public static AutoDiscoverResult CreateSuccessful(string serverAddress, string displayName)
	{
		return new AutoDiscoverResult
		{
			IsSuccessful = true,
			ServerAddress = serverAddress,
			DisplayName = displayName,
		};
	}

	/// <summary>
	/// A null errorMessage becomes an empty string, so Error is never null on any result.
	/// </summary>
	public static AutoDiscoverResult CreateFailed(string errorMessage = "", CertificateInfo certificateInfo = null, bool isAuthenticationError = false)
	{
		return new AutoDiscoverResult
		{
			Error = errorMessage ?? string.Empty,
			UntrustedCertificate = certificateInfo,
			IsAuthenticationError = isAuthenticationError
		};
	}

	public static AutoDiscoverResult CreateCancelled()
	{
		return new AutoDiscoverResult
		{
			IsCanceled = true
		};
	}
}
