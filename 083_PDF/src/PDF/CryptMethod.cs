namespace PDF
{
	/// <summary>
	/// The cipher that a standard security handler encrypts the document with.
	/// </summary>
	public enum CryptMethod
	{
		AESV2,
		Aes256
	}
}
