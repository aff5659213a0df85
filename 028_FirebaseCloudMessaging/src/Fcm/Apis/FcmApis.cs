/*
 * Makes three HTTP calls for push setup: a subscription that generates a fresh key pair, an
 * installation request that sends a random FID, and a web registration that posts a push endpoint
 * and keys. Each call creates and disposes its own HttpClient and passes the cancellation token
 * on. Subscribe and registrations throw InvalidOperationException on any status other than 200 OK,
 * while installations uses EnsureSuccessStatusCode.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Firebase.Cloud.Messaging.Fcm.Data;
using Firebase.Cloud.Messaging.Utils;
using Newtonsoft.Json;

namespace Firebase.Cloud.Messaging.Fcm.Apis
{
    internal class FcmApis
    {
        private const string subscribeUrl = "https://fcm.googleapis.com/fcm/connect/subscribe";
        /// <summary>
        /// Each endpoint sent to the server is this URL followed by a slash and the token.
        /// </summary>
        private const string sendUrl = "https://fcm.googleapis.com/fcm/send";
        private const string installationsUrl = "https://firebaseinstallations.googleapis.com/v1/";
        private const string registrationUrl = "https://fcmregistrations.googleapis.com/v1/";

        public async Task<FcmRegistration> PostSubscribe(string authorizedEntity, string token, CancellationToken cancellationToken)
        {
            // New keys on every call: only the public key and authentication secret are posted,
            // and the private key comes back in the result for the caller to keep.
            var keys = Cryptographer.CreateKeys();

            var form = new Dictionary<string, string>
            {
                { "authorized_entity", authorizedEntity },
                { "endpoint",  $"{sendUrl}/{token}" },
                { "encryption_key", UrlSafeBase64Convertor.ToBase64(keys.PublicKey) },
                { "encryption_auth", UrlSafeBase64Convertor.ToBase64(keys.AuthenticationSecret ) }
            };

            using (var httpClient = new HttpClient())
            using (var content = new FormUrlEncodedContent(form))
            {
                // Default headers are cleared; Expect: 100-continue is turned off so the body goes
                // out with the request, and Connection: close asks for the connection to end after
                // the response.
                httpClient.DefaultRequestHeaders.Clear();
                httpClient.DefaultRequestHeaders.ExpectContinue = false;
                httpClient.DefaultRequestHeaders.ConnectionClose = true;

                using (var response = await httpClient.PostAsync(subscribeUrl, content, cancellationToken))
                {
                    // A cancellation that arrives after the response throws here instead of
                    // reading the body.
                    cancellationToken.ThrowIfCancellationRequested();

                    // Only 200 counts as success; any other code, including other 2xx codes,
                    // throws.
                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        var responceData = JsonConvert.DeserializeObject<FcmResponce>(await response.Content.ReadAsStringAsync());
                        return new FcmRegistration(responceData.Token, keys.PrivateKey, keys.AuthenticationSecret);
                    }
                    else
                    {
                        throw new InvalidOperationException("Cannot subscribe to FCM");
                    }
                }
            }
        }

        public async Task<InstallationsResponseData> PostInstallations(string appID, string projectID, string apiKey,
            CancellationToken cancellationToken)
        {
            using (var client = new HttpClient())
            {
                // Serialized to JSON, encoded as UTF-8 and then URL-safe base64 for the
                // x-firebase-client header.
                var heartbeat = new Heartbeat
                {
                    Heartbeats = Array.Empty<object>(),
                    Version = 2
                };

                client.DefaultRequestHeaders.Add("x-firebase-client",
                    UrlSafeBase64Convertor.ToBase64(Encoding.UTF8.GetBytes(Stringify(heartbeat))));
                client.DefaultRequestHeaders.Add("x-goog-api-key", apiKey);

                // A new random FID is generated on each call.
                var messageBody = new InstallationsRequestBody
                {
                    AppId = appID,
                    AuthVersion = "FIS_v2",
                    Fid = UrlSafeBase64Convertor.ToBase64(GenerateFirebaseFID()),
                    SdkVersion = "w:0.6.4"
                };

                var body = Stringify(messageBody);

                using (var content = new StringContent(body, Encoding.UTF8, "application/json"))
                {
                    // https://firebase.google.com/schemas/installations/v1/Installation
                    var response =
                        await client.PostAsync($"{installationsUrl}projects/{projectID}/installations", content,
                            cancellationToken);

                    // Any non-2xx status throws HttpRequestException here, unlike the 200-only
                    // checks of the other two calls.
                    response.EnsureSuccessStatusCode(); // Ensure a successful response

                    var responseData =
                        JsonConvert.DeserializeObject<InstallationsResponseData>(
                            await response.Content.ReadAsStringAsync());
                    return responseData;
                }
            }
        }

        public async Task<RegistrationResponceData> PostRegistrations(string projectID, string apiKey, byte[] auth,
            string firebaseInstallationsAuth, byte[] p256dh, string token, CancellationToken cancellationToken)
        {
            using (var httpClient = new HttpClient())
            {
                // The installations auth string is sent as given in its own header; this method
                // does not obtain it.
                httpClient.DefaultRequestHeaders.Add("x-goog-api-key", apiKey);
                httpClient.DefaultRequestHeaders.Add("x-goog-firebase-installations-auth", firebaseInstallationsAuth);

                // auth and p256dh are URL-safe base64 encoded inside a nested web object; the
                // endpoint takes the same form as in PostSubscribe.
                var messageBody = new RegistrationsRequestBody
                {
                    Web = new WebDetails
                    {
                        Auth = UrlSafeBase64Convertor.ToBase64(auth),
                        Endpoint = $"{sendUrl}/{token}",
                        P256dh = UrlSafeBase64Convertor.ToBase64(p256dh)
                    }
                };

                var body = Stringify(messageBody);

                using (var content = new StringContent(body, Encoding.UTF8, "application/json"))
                using (var response =
                       await httpClient.PostAsync($"{registrationUrl}projects/{projectID}/registrations", content,
                           cancellationToken))
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        var responseData =
                            JsonConvert.DeserializeObject<RegistrationResponceData>(
                                await response.Content.ReadAsStringAsync());
                        return responseData;
                    }
                    else
                    {
                        throw new InvalidOperationException("Cannot register to FCM!");
                    }
                }
            }
        }

        private static string Stringify(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }
        
        /// <summary>
        /// Builds a 17-byte FID whose high four bits are fixed and whose remaining 132 bits are
        /// random.
        /// </summary>
        private static byte[] GenerateFirebaseFID()
        {
            // Random 17-byte array
            var fidByteArray = new byte[17];
            using (var rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(fidByteArray);
            }

            // Replace the first 4 random bits with the constant FID header of 0b0111.
            fidByteArray[0] = (byte)(0b01110000 + (fidByteArray[0] % 0b00010000));

            return fidByteArray;
        }
    }
}
