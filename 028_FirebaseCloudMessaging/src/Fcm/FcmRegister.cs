/*
 * Subscribes an existing token to FCM and returns the FCM token with the key material made for it.
 * Register builds fresh keys, posts the token and public values as a form, and parses the JSON
 * token only from a 200 response.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using Newtonsoft.Json;
using Firebase.Cloud.Messaging.Utils;
using System.Security.Cryptography;

namespace Firebase.Cloud.Messaging.Fcm
{
    /// <summary>
    /// FcmRegister class definition
    /// </summary>
    internal class FcmRegister
    {
        private const String subscribeUrl = "https://fcm.googleapis.com/fcm/connect/subscribe";
        private const String sendUrl = "https://fcm.googleapis.com/fcm/send";

        public async Task<FcmRegistration> Register(string authorizedEntity, string token, CancellationToken cancellationToken)
        {

            // REQUEST
            CryptoKeys keys = Cryptographer.CreateKeys();

            // The endpoint is the send URL plus "/" and the token, so token "abc" gives
            // ".../fcm/send/abc"; only the public key and auth secret leave the process.
            var values = new Dictionary<string, string>
                {
                    {"authorized_entity", authorizedEntity },
                    {"endpoint", sendUrl + "/" + token },
                    {"encryption_key", UrlSafeBase64Convertor.ToBase64(keys.PublicKey) },
                    {"encryption_auth", UrlSafeBase64Convertor.ToBase64(keys.AuthenticationSecret) }
                };

            // contents
            using (var httpClient = new HttpClient())
            {
                using (var content = new FormUrlEncodedContent(values))
                {
                    // With no Expect: 100-continue header, the form goes in a single request, and
                    // ConnectionClose keeps the connection from being reused.
                    httpClient.DefaultRequestHeaders.Clear();
                    httpClient.DefaultRequestHeaders.ExpectContinue = false;
                    httpClient.DefaultRequestHeaders.ConnectionClose = true;

                    using (var response = await httpClient.PostAsync(subscribeUrl, content, cancellationToken))
                    {
                        // A cancellation that arrives after the response is received still stops
                        // processing here.
                        cancellationToken.ThrowIfCancellationRequested();

                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            string jsonResult = await response.Content.ReadAsStringAsync();
                            FcmResponce result = JsonConvert.DeserializeObject<FcmResponce>(jsonResult);
                            // The private key must stay paired with the public key that was sent.
                            return new FcmRegistration(result.Token, keys.PrivateKey, keys.AuthenticationSecret);
                        }


                        // Any other status, even another 2xx, ends here.
                        throw new InvalidOperationException("Cannot register to FCM");
                    }
                }
            }
        }
    }
}
