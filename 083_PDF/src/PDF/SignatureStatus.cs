namespace PDF
{
	/// <summary>
	/// The result of verifying one signature; the engine's values are cast straight to it.
	/// </summary>
	public enum SignatureStatus
	{
		NotSigned,
		NotVerified,
		Valid,
		NotValid,
		UnCertified
	}
}
