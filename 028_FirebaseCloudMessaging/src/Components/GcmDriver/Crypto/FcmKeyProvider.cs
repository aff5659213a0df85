/*
 * Extracts the dh parameter from a crypto-key header and the salt parameter from an encryption
 * header, decoding both from URL-safe base64; a missing parameter raises FormatException.
 */
using System;
using Firebase.Cloud.Messaging.Utils;

namespace Firebase.Cloud.Messaging.Components.GcmDriver.Crypto
{
    public class FcmKeyProvider : IKeyProvider
    {
        public (byte[] dh, byte[] auth) GetKeys(string cryptoKey, string salt)
        {
            var dhBase64 = PushHeader.Parameter(cryptoKey, "dh");
            if (dhBase64 == null)
            {
                throw new FormatException("The crypto-key carries no dh parameter.");
            }

            var authBase64 = PushHeader.Parameter(salt, "salt");
            if (authBase64 == null)
            {
                throw new FormatException("The encryption carries no salt parameter.");
            }

            var dh = UrlSafeBase64Convertor.FromBase64(dhBase64);
            var auth = UrlSafeBase64Convertor.FromBase64(authBase64);

            // The second element is the decoded salt, returned under the name auth.
            return (dh, auth);
        }
    }
}
