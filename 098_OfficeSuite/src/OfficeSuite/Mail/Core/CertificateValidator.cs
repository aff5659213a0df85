/*
 * Decides whether a TLS server certificate is accepted, in the shape of a .NET server certificate
 * validation callback, and records the certificate's issuer, thumbprint and serial number in
 * CertificateInfo so callers can read them afterwards. Thumbprints given to the constructor skip
 * both rejection checks below, so such a certificate is accepted whatever its errors.
 */
using QuareFen;
using OfficeSuite.Organizer.Common.DataTransfer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace OfficeSuite.Mail.Core
{
	public class CertificateValidator
	{
		public CertificateValidator(IEnumerable<string> ignoredUntrustedCertificates)
		{
			this.ignoredUntrustedCertificates = ignoredUntrustedCertificates;
		}
		public CertificateInfo CertificateInfo { get; set; }

		/// <summary>
		/// Callback to validate SSL certificates.
		/// Revocation status errors in the chain are tolerated.
		/// </summary>
		public Boolean ServerCertificateValidationCallback(Object sender,
			X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
		{
			// Despite its name, true here means accept; only a chain status outside the tolerated
			// set turns it false.
			Boolean isCertificatePolicyError = true;
			CertificateInfo = new CertificateInfo
			{
				Issuer = certificate.Issuer,
				Thumbprint = certificate.GetCertHashString(),
				SerialNumber = certificate.GetSerialNumberString()
			};
			// Any error besides chain errors, such as a name mismatch or a missing certificate,
			// rejects at once.
			if ((ignoredUntrustedCertificates == null || !ignoredUntrustedCertificates.Contains(CertificateInfo.Thumbprint))
				&& (sslPolicyErrors & ~SslPolicyErrors.RemoteCertificateChainErrors) != SslPolicyErrors.None)
			{
				return false;
			}
			if ((ignoredUntrustedCertificates == null || !ignoredUntrustedCertificates.Contains(CertificateInfo.Thumbprint)) 
				&& (sslPolicyErrors != SslPolicyErrors.None)
				&& (sslPolicyErrors & SslPolicyErrors.RemoteCertificateChainErrors) != 0
				&& chain != null && chain.ChainStatus != null)
			{
				foreach (var status in chain.ChainStatus)
				{
					// Chain errors are accepted only when every status is unknown or offline
					// revocation, or no error; any other status, such as an untrusted root,
					// rejects.
					if (status.Status == X509ChainStatusFlags.RevocationStatusUnknown ||
						status.Status == X509ChainStatusFlags.OfflineRevocation ||
						status.Status == X509ChainStatusFlags.NoError)
					{
						continue;
					}
					else
					{
						isCertificatePolicyError = false;
						break;
					}
				}
			}
			return isCertificatePolicyError;
		}

		private IEnumerable<string> ignoredUntrustedCertificates;
	}
}
