using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

namespace QuareFen.Windows.Security;

public static class StringCipher
{
	// This constant determines the number of iterations for the password bytes generation function.
	const int DerivationIterations = 1000;

	const int Keysize = 256;

	public static string Encrypt(string plainText, string passPhrase)
	{
		// Salt and IV is randomly generated each time, but is prepended to encrypted cipher text
		// so that the same Salt and IV values can be used when decrypting.  
		byte[] saltStringBytes = Generate256BitsOfRandomEntropy();
		byte[] ivStringBytes = Generate256BitsOfRandomEntropy();
		byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);
		using (var password = new Rfc2898DeriveBytes(passPhrase, saltStringBytes, DerivationIterations, HashAlgorithmName.SHA1))
		{
			byte[] keyBytes = password.GetBytes(Keysize / 8);
			var cipher = new PaddedBufferedBlockCipher(new CbcBlockCipher(new RijndaelEngine(Keysize)), new Pkcs7Padding());

			var keyParamWithIV = new ParametersWithIV(new KeyParameter(keyBytes), ivStringBytes, 0, Keysize / 8);
			cipher.Init(true, keyParamWithIV);

			// Set up output buffer
			byte[] outputBytes = new byte[cipher.GetOutputSize(plainTextBytes.Length)];

			// Process bytes  
			int bytesProcessed = cipher.ProcessBytes(plainTextBytes, outputBytes, 0);

			// Do final  
			cipher.DoFinal(outputBytes, bytesProcessed);

			return Convert.ToBase64String(saltStringBytes.Concat(ivStringBytes).Concat(outputBytes).ToArray());
		}
	}

	public static string Decrypt(string cipherText, string passPhrase)
	{
		// Get the complete stream of bytes that represent:  
		// [32 bytes of Salt] + [32 bytes of IV] + [n bytes of CipherText]  
		byte[] cipherTextBytesWithSaltAndIv = Convert.FromBase64String(cipherText);
		// Get the saltbytes by extracting the first 32 bytes from the supplied cipherText bytes.  
		byte[] saltStringBytes = cipherTextBytesWithSaltAndIv.Take(Keysize / 8).ToArray();
		// Get the IV bytes by extracting the next 32 bytes from the supplied cipherText bytes.  
		byte[] ivStringBytes = cipherTextBytesWithSaltAndIv.Skip(Keysize / 8).Take(Keysize / 8).ToArray();
		// Get the actual cipher text bytes by removing the first 64 bytes from the cipherText string.  
		byte[] cipherTextBytes =
			cipherTextBytesWithSaltAndIv.Skip((Keysize / 8) * 2).Take(cipherTextBytesWithSaltAndIv.Length - ((Keysize / 8) * 2)).ToArray();

		using (var password = new Rfc2898DeriveBytes(passPhrase, saltStringBytes, DerivationIterations, HashAlgorithmName.SHA1))
		{
			byte[] keyBytes = password.GetBytes(Keysize / 8);
			var cipher = new PaddedBufferedBlockCipher(new CbcBlockCipher(new RijndaelEngine(Keysize)), new Pkcs7Padding());
			var keyParamWithIV = new ParametersWithIV(new KeyParameter(keyBytes), ivStringBytes, 0, Keysize / 8);
			cipher.Init(false, keyParamWithIV);
			// Set up output buffer
			byte[] outputBytes = new byte[cipher.GetOutputSize(cipherTextBytes.Length)];
			// Process bytes  
			int bytesProcessed = cipher.ProcessBytes(cipherTextBytes, outputBytes, 0);
			// Do final  
			cipher.DoFinal(outputBytes, bytesProcessed);
			//seems more performant then converting PK7 padding to regular pad
			int lastNonZero = outputBytes.Length - 1;
			while (lastNonZero >= 0 && outputBytes[lastNonZero] == 0)
			{
				lastNonZero--;
			}
			outputBytes = outputBytes.Take(lastNonZero + 1).ToArray();
			return Encoding.UTF8.GetString(outputBytes, 0, outputBytes.Length);
		}
	}

	static byte[] Generate256BitsOfRandomEntropy()
	{
		var randomBytes = new byte[32]; // 32 Bytes will give us 256 bits.
		using (RandomNumberGenerator rngCsp = RandomNumberGenerator.Create())
		{
			// Fill the array with cryptographically secure random bytes.
			rngCsp.GetBytes(randomBytes);
		}
		return randomBytes;
	}
}
