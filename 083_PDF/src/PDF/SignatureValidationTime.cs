namespace PDF
{
	/// <summary>
	/// The time at which a signature's certificate chain is validated: the signing time, the signing
	/// time when a secure source (a timestamp) vouches for it, the current time, the embedded
	/// timestamp's time, or the system clock. The settings store it; with no value stored it reads
	/// as the first, Signing.
	/// </summary>
	public enum SignatureValidationTime
	{
		Signing,
		SecureSigning,
		Current,
		Timestamp,
		System
	}
}
