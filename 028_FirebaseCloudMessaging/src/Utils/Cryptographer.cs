using System;
using System.IO;
using System.Text;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Agreement;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities;

namespace Firebase.Cloud.Messaging.Utils
{
    /// <summary>
    /// The receiver's P-256 key pair and authentication secret, as sent to the push service.
    /// </summary>
    public class CryptoKeys
    {
        public CryptoKeys(byte[] publicKey, byte[] privateKey, byte[] authenticationSecret)
        {
            PublicKey = publicKey;
            PrivateKey = privateKey;
            AuthenticationSecret = authenticationSecret;
        }

        /// <summary>
        /// Uncompressed point, 65 bytes.
        /// </summary>
        public byte[] PublicKey { get; }

        /// <summary>
        /// The private scalar, 32 bytes big-endian.
        /// </summary>
        public byte[] PrivateKey { get; }

        /// <summary>
        /// 16 random bytes.
        /// </summary>
        public byte[] AuthenticationSecret { get; }
    }

    /// <summary>
    /// Decrypts web push payloads in the "aesgcm" content encoding: an ECDH secret with the
    /// sender's key, HKDF-SHA-256 keys bound to both public keys, and AES-128-GCM records of 4096
    /// bytes, each starting with two bytes of padding length.
    /// </summary>
    public class Cryptographer
    {
        private const int RecordSize = 4096;
        private const int TagSize = 16;
        private static readonly X9ECParameters Curve = ECNamedCurveTable.GetByName("secp256r1");
        private static readonly ECDomainParameters Domain = new ECDomainParameters(Curve.Curve, Curve.G, Curve.N, Curve.H);

        private readonly ECPrivateKeyParameters privateKey;
        private readonly byte[] publicKey;
        private readonly byte[] authenticationSecret;

        public Cryptographer(byte[] privateKey, byte[] authenticationSecret)
        {
            this.privateKey = new ECPrivateKeyParameters(new BigInteger(1, privateKey), Domain);
            this.publicKey = Domain.G.Multiply(this.privateKey.D).Normalize().GetEncoded(false);
            this.authenticationSecret = authenticationSecret;
        }

        public byte[] PublicKey => publicKey;

        public static CryptoKeys CreateKeys()
        {
            var random = new SecureRandom();
            var generator = new ECKeyPairGenerator();
            generator.Init(new ECKeyGenerationParameters(Domain, random));
            AsymmetricCipherKeyPair pair = generator.GenerateKeyPair();

            var authenticationSecret = new byte[16];
            random.NextBytes(authenticationSecret);

            return new CryptoKeys(
                ((ECPublicKeyParameters)pair.Public).Q.GetEncoded(false),
                BigIntegers.AsUnsignedByteArray(32, ((ECPrivateKeyParameters)pair.Private).D),
                authenticationSecret);
        }

        /// <summary>
        /// dh is the sender's public key, salt the message's salt; the payload is returned as
        /// UTF-8 text. A wrong key or a changed byte fails the GCM tag check and throws.
        /// </summary>
        public string Decrypt(byte[] rawData, byte[] dh, byte[] salt)
        {
            var senderKey = new ECPublicKeyParameters(Domain.Curve.DecodePoint(dh), Domain);
            var agreement = new ECDHBasicAgreement();
            agreement.Init(privateKey);
            byte[] sharedSecret = BigIntegers.AsUnsignedByteArray(32, agreement.CalculateAgreement(senderKey));

            byte[] prk = Hkdf(authenticationSecret, sharedSecret, Encoding.ASCII.GetBytes("Content-Encoding: auth\0"), 32);
            byte[] context = Arrays.ConcatenateAll(Encoding.ASCII.GetBytes("P-256\0"), Length(publicKey), publicKey, Length(dh), dh);
            byte[] key = Hkdf(salt, prk, Arrays.Concatenate(Encoding.ASCII.GetBytes("Content-Encoding: aesgcm\0"), context), 16);
            byte[] nonce = Hkdf(salt, prk, Arrays.Concatenate(Encoding.ASCII.GetBytes("Content-Encoding: nonce\0"), context), 12);

            using (var payload = new MemoryStream())
            {
                for (int offset = 0, record = 0; offset < rawData.Length; offset += RecordSize + TagSize, record++)
                {
                    byte[] plain = DecryptRecord(key, RecordNonce(nonce, record), rawData, offset, Math.Min(RecordSize + TagSize, rawData.Length - offset));
                    int padding = (plain[0] << 8) | plain[1];
                    payload.Write(plain, 2 + padding, plain.Length - 2 - padding);
                }

                return Encoding.UTF8.GetString(payload.ToArray());
            }
        }

        private static byte[] DecryptRecord(byte[] key, byte[] nonce, byte[] data, int offset, int length)
        {
            var cipher = new GcmBlockCipher(new AesEngine());
            cipher.Init(false, new AeadParameters(new KeyParameter(key), TagSize * 8, nonce));
            var plain = new byte[cipher.GetOutputSize(length)];
            int written = cipher.ProcessBytes(data, offset, length, plain, 0);
            cipher.DoFinal(plain, written);
            return plain;
        }

        private static byte[] RecordNonce(byte[] nonce, int record)
        {
            byte[] result = (byte[])nonce.Clone();
            for (int i = 0; i < 6; i++)
            {
                result[result.Length - 1 - i] ^= (byte)((long)record >> (8 * i));
            }

            return result;
        }

        private static byte[] Length(byte[] key) => new[] { (byte)(key.Length >> 8), (byte)key.Length };

        private static byte[] Hkdf(byte[] salt, byte[] inputKey, byte[] info, int length)
        {
            var generator = new HkdfBytesGenerator(new Sha256Digest());
            generator.Init(new HkdfParameters(inputKey, salt, info));
            var output = new byte[length];
            generator.GenerateBytes(output, 0, length);
            return output;
        }
    }
}
