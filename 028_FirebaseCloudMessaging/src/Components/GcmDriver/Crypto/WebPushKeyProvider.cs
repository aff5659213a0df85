/*
 * Reads the same two values by position instead of by parameter name, with no check of the
 * prefixes it skips.
 */
using System;

using Firebase.Cloud.Messaging.Utils;

namespace Firebase.Cloud.Messaging.Components.GcmDriver.Crypto
{
    public class WebPushKeyProvider : IKeyProvider
    {
        public (byte[] dh, byte[] auth) GetKeys(string cryptoKey, string salt)
        {
            // cryptoKey
            var dhBase64 = cryptoKey.Substring(5).Split(';')[0];
            // Takes the text after the first five characters up to the first ';', so "12345AB;CD"
            // yields "AB".
            var dh = UrlSafeBase64Convertor.FromBase64(dhBase64);

            // salt
            var authBase64 = salt.Substring(7);
            var auth = UrlSafeBase64Convertor.FromBase64(authBase64);

            return (dh, auth);
        }
    }
}
