/*
 * Carries the outcome of a connection test, built only through three factory methods because the
 * constructor is private. The error, certificate and authentication fields can be set only by
 * those methods. DisplayName, IsUnsupportedServerVersion and IsServerNotFound have public setters,
 * so callers fill them in after creation.
 */
using OfficeSuite.Organizer.Common.DataTransfer;

namespace OfficeSuite.Mail.Common.DataTransfer;

public class ConnectionTestResult
{
	private ConnectionTestResult() { }

	public bool IsSuccessful { get; private set; }
	public string Error { get; private set; } = string.Empty;

	/// <summary>
	/// Computed from the certificate, so only a failure created with a non-null certificate reports
	/// true.
	/// </summary>
	public bool IsUntrustedCertificate => UntrustedCertificate != null;

	public CertificateInfo UntrustedCertificate { get; private set; }
	public bool IsCanceled { get; private set; }

	public bool IsAuthenticationError { get; private set; }
	public string DisplayName { get; set; }
	public bool IsUnsupportedServerVersion { get; set; }
	public bool IsServerNotFound { get; set; }

	public static ConnectionTestResult CreateSuccessful()
	{
		return new ConnectionTestResult
		{
			IsSuccessful = true
		};
	}

	public static ConnectionTestResult CreateFailed(string errorMessage = "", CertificateInfo certificateInfo = null, bool isAuthenticationError = false)
	{
		return new ConnectionTestResult
		{
			Error = errorMessage ?? string.Empty,
			UntrustedCertificate = certificateInfo,
			IsAuthenticationError = isAuthenticationError
		};
	}

	public static ConnectionTestResult CreateCancelled()
	{
		return new ConnectionTestResult
		{
			IsCanceled = true
		};
	}
}
