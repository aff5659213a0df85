namespace PDF
{
	/// <summary>
	/// The length in bits of a self-signed certificate's RSA key.
	/// </summary>
	public enum RSAKeySize
	{
		b2048 = 2048
	}
}
