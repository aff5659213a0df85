namespace PDF
{
	/// <summary>
	/// The result of checking a certificate; the engine's values are cast straight to it.
	/// </summary>
	public enum CertificateStatus
	{
		OK,
		NotVerified,
		TimeNotValid,
		UntrustedRoot,
		RootCertificateWithUntrustedName,
		RootPresentInExcludedCertificates
	}
}
