using System;
using System.Linq;
using System.Text;
using Firebase.Cloud.Messaging.Components.GcmDriver.Crypto;
using Firebase.Cloud.Messaging.Utils;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Agreement;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities;
using Xunit;

namespace OfficeSuite.Tests.Synchronizer
{
    /// <summary>
    /// A push message that the test encrypts, as a push server would, for keys that the suite made.
    /// </summary>
    public class PushMessageTests
    {
        private const string Payload = "{\"type\":\"file-changed\",\"key\":\"k1\"}";

        [Fact]
        public void MessageEncryptedForTheRegisteredKeysIsDecrypted()
        {
            CryptoKeys receiver = Cryptographer.CreateKeys();
            var (raw, cryptoKey, encryption) = Encrypt(Payload, receiver.PublicKey, receiver.AuthenticationSecret, padding: 3);

            var (dh, salt) = new FcmKeyProvider().GetKeys(cryptoKey, encryption);

            Assert.Equal(Payload, new Cryptographer(receiver.PrivateKey, receiver.AuthenticationSecret).Decrypt(raw, dh, salt));
        }

        [Fact]
        public void OtherAuthenticationSecretOrAChangedByteFailsTheTag()
        {
            CryptoKeys receiver = Cryptographer.CreateKeys();
            var (raw, cryptoKey, encryption) = Encrypt(Payload, receiver.PublicKey, receiver.AuthenticationSecret, padding: 0);
            var (dh, salt) = new FcmKeyProvider().GetKeys(cryptoKey, encryption);

            Assert.Throws<InvalidCipherTextException>(() => new Cryptographer(receiver.PrivateKey, new byte[16]).Decrypt(raw, dh, salt));
            raw[5] ^= 1;
            Assert.Throws<InvalidCipherTextException>(() => new Cryptographer(receiver.PrivateKey, receiver.AuthenticationSecret).Decrypt(raw, dh, salt));
        }

        [Fact]
        public void HeadersWithoutTheirParameterAreRejected()
        {
            var provider = new FcmKeyProvider();

            Assert.Throws<FormatException>(() => provider.GetKeys("p256ecdsa=AAAA", "salt=AAAA"));
            Assert.Throws<FormatException>(() => provider.GetKeys("dh=AAAA", "rs=4096"));
            Assert.Equal("[dh: 4 chars, p256ecdsa: 2 chars]", PushHeader.Describe("dh=AAAA; p256ecdsa=BB"));
        }

        /// <summary>
        /// The sender's side of the "aesgcm" encoding: one record, with the given number of padding bytes.
        /// </summary>
        private static (byte[] raw, string cryptoKey, string encryption) Encrypt(string text, byte[] receiverPublicKey, byte[] auth, int padding)
        {
            X9ECParameters curve = ECNamedCurveTable.GetByName("secp256r1");
            var domain = new ECDomainParameters(curve.Curve, curve.G, curve.N, curve.H);
            var random = new SecureRandom();
            var generator = new ECKeyPairGenerator();
            generator.Init(new ECKeyGenerationParameters(domain, random));
            AsymmetricCipherKeyPair sender = generator.GenerateKeyPair();
            byte[] senderPublicKey = ((ECPublicKeyParameters)sender.Public).Q.GetEncoded(false);

            var agreement = new ECDHBasicAgreement();
            agreement.Init(sender.Private);
            byte[] secret = BigIntegers.AsUnsignedByteArray(32, agreement.CalculateAgreement(new ECPublicKeyParameters(curve.Curve.DecodePoint(receiverPublicKey), domain)));
            byte[] salt = new byte[16];
            random.NextBytes(salt);

            byte[] prk = Hkdf(auth, secret, "Content-Encoding: auth\0", new byte[0], 32);
            byte[] context = Arrays.ConcatenateAll(Encoding.ASCII.GetBytes("P-256\0"), new byte[] { 0, 65 }, receiverPublicKey, new byte[] { 0, 65 }, senderPublicKey);
            byte[] key = Hkdf(salt, prk, "Content-Encoding: aesgcm\0", context, 16);
            byte[] nonce = Hkdf(salt, prk, "Content-Encoding: nonce\0", context, 12);

            byte[] plain = new byte[] { 0, (byte)padding }.Concat(new byte[padding]).Concat(Encoding.UTF8.GetBytes(text)).ToArray();
            var cipher = new GcmBlockCipher(new AesEngine());
            cipher.Init(true, new AeadParameters(new KeyParameter(key), 128, nonce));
            byte[] raw = new byte[cipher.GetOutputSize(plain.Length)];
            cipher.DoFinal(raw, cipher.ProcessBytes(plain, 0, plain.Length, raw, 0));

            return (raw, "dh=" + UrlSafeBase64Convertor.ToBase64(senderPublicKey) + ";p256ecdsa=BB", "salt=" + UrlSafeBase64Convertor.ToBase64(salt));
        }

        private static byte[] Hkdf(byte[] salt, byte[] inputKey, string label, byte[] context, int length)
        {
            var hkdf = new HkdfBytesGenerator(new Sha256Digest());
            hkdf.Init(new HkdfParameters(inputKey, salt, Arrays.Concatenate(Encoding.ASCII.GetBytes(label), context)));
            byte[] output = new byte[length];
            hkdf.GenerateBytes(output, 0, length);
            return output;
        }
    }
}
