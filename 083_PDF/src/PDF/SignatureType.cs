namespace PDF
{
	/// <summary>
	/// The kind of a signature: Unknown until one is chosen.
	/// </summary>
	public enum SignatureType
	{
		Unknown
	}
}
