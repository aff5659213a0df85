using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;

namespace MiraLor.Utils
{
    public static class StringCipher
    {
        // This constant is used to determine the keysize of the encryption algorithm in bits.
        // We divide this by 8 within the code below to get the equivalent number of bytes.
        private const int Keysize = 256;

        // This constant determines the number of iterations for the password bytes generation function.
        private const int DerivationIterations = 1000;

        /// <summary>
        /// Output is Base64 of [32 salt][32 IV][ciphertext], so each call gives a different string
        /// for the same input.
        /// </summary>
        public static string Encrypt(string plainText, string passPhrase)
        {
            // Salt and IV is randomly generated each time, but is preprended to encrypted cipher text
            // so that the same Salt and IV values can be used when decrypting.  
            var saltStringBytes = Generate256BitsOfRandomEntropy();
            var ivStringBytes = Generate256BitsOfRandomEntropy();
            var plainTextBytes = Encoding.UTF8.GetBytes(plainText);
            using (var password = new Rfc2898DeriveBytes(passPhrase, saltStringBytes, DerivationIterations, HashAlgorithmName.SHA1))
            {
                // 256 / 8 = 32 key bytes are derived from the passphrase, with SHA1 and 1000
                // iterations over the random salt.
                var keyBytes = password.GetBytes(Keysize / 8);
                // Rijndael with a 256-bit block, not AES's 128-bit block, so the IV is 32 bytes
                // and the output can only be read with the same engine settings.
                var symmetricKey = new PaddedBufferedBlockCipher(new CbcBlockCipher(new RijndaelEngine(Keysize)), new Pkcs7Padding());
                var parameters = new ParametersWithIV(new KeyParameter(keyBytes), ivStringBytes, 0, 32);
                symmetricKey.Init(forEncryption: true, parameters);
                // GetOutputSize allows for padding; for example, 10 plaintext bytes give one
                // 32-byte block.
                var outBytes = new byte[symmetricKey.GetOutputSize(plainTextBytes.Length)];
                var outputLen = symmetricKey.ProcessBytes(plainTextBytes, outBytes, 0);
                symmetricKey.DoFinal(outBytes, outputLen);
                // Decrypt reads this same order back, so the order here must not change.
                var cipherTextBytes = saltStringBytes.Concat(ivStringBytes).Concat(outBytes).ToArray();
                return Convert.ToBase64String(cipherTextBytes);
            }
        }

        /// <summary>
        /// The input must hold at least 64 bytes after Base64 decoding, and the same passphrase
        /// must be used; a wrong passphrase usually makes DoFinal throw on bad padding.
        /// </summary>
        public static string Decrypt(string cipherText, string passPhrase)
        {
            // Get the complete stream of bytes that represent:
            // [32 bytes of Salt] + [32 bytes of IV] + [n bytes of CipherText]
            var cipherTextBytesWithSaltAndIv = Convert.FromBase64String(cipherText);
            // Get the saltbytes by extracting the first 32 bytes from the supplied cipherText bytes.
            var saltStringBytes = cipherTextBytesWithSaltAndIv.Take(32).ToArray();
            // Get the IV bytes by extracting the next 32 bytes from the supplied cipherText bytes.
            var ivStringBytes = cipherTextBytesWithSaltAndIv.Skip(32).Take(32).ToArray();
            // Get the actual cipher text bytes by removing the first 64 bytes from the cipherText string.
            var cipherTextBytes = cipherTextBytesWithSaltAndIv.Skip(64).Take(cipherTextBytesWithSaltAndIv.Length - 64).ToArray();

            using (var password = new Rfc2898DeriveBytes(passPhrase, saltStringBytes, DerivationIterations, HashAlgorithmName.SHA1))
            {
                var keyBytes = password.GetBytes(Keysize / 8);
                var symmetricKey = new PaddedBufferedBlockCipher(new CbcBlockCipher(new RijndaelEngine(Keysize)), new Pkcs7Padding());
                var parameters = new ParametersWithIV(new KeyParameter(keyBytes), ivStringBytes, 0, 32);
                symmetricKey.Init(forEncryption: false, parameters);
                var outBytes = new byte[symmetricKey.GetOutputSize(cipherTextBytes.Length)];
                var outputLen = symmetricKey.ProcessBytes(cipherTextBytes, outBytes, 0);
                symmetricKey.DoFinal(outBytes, outputLen);
                // GetOutputSize may return more than DoFinal writes, so the zero bytes left at the
                // end of the buffer are cut off.
                var index = outBytes.Length - 1;
                // This also removes any real trailing NUL characters of the original plaintext.
                for (; index >= 0 && outBytes[index] == (byte)0; index--) { };
                outBytes = outBytes.Take(index + 1).ToArray();
                return Encoding.UTF8.GetString(outBytes, 0, outBytes.Length);
            }
        }

        /// <summary>
        /// Generates 32 bytes of crypto-secure random numbers.
        /// </summary>
        private static byte[] Generate256BitsOfRandomEntropy()
        {
            var randomBytes = new byte[32];

            using (var rngCsp = RandomNumberGenerator.Create())
            {
                // Fill the array with cryptographically secure random bytes.
                rngCsp.GetBytes(randomBytes);
            }
            return randomBytes;
        }
    }
}
