using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using CheckinProto;
using Google.Protobuf;

namespace Firebase.Cloud.Messaging.Gcm
{
    /// <summary>
    /// The push service's check-in and registration addresses.
    /// </summary>
    public class GServicesSettings
    {
        public string GetCheckinUrl() => "https://android.clients.google.com/checkin";

        public string GetRegistrationUrl() => "https://android.clients.google.com/c2dm/register3";
    }

    /// <summary>
    /// What the check-in and GCM registration give: the device's id and security token and the GCM
    /// token.
    /// </summary>
    public class GcmRegistration
    {
        public GcmRegistration(ulong androidId, ulong securityToken, string token)
        {
            AndroidId = androidId;
            SecurityToken = securityToken;
            Token = token;
        }

        public ulong AndroidId { get; }

        public ulong SecurityToken { get; }

        public string Token { get; }
    }

    /// <summary>
    /// Registers this device with the push service, FCMRegister's first step, in two requests: the
    /// check-in (a protobuf POST) gives the device's id and security token, and the registration (a
    /// form POST signed with them) gives the GCM token of the app id. A refused request throws, so
    /// the caller's registration fails and the GCM client retries after its back-off.
    /// </summary>
    public class GcmRegister
    {
        // The Firebase web SDK's default application server key: the device registers under it, and
        // the FCM subscription that follows names the real sender.
        private const string ServerKey = "BDOU99-h67HcA6JeFXHbSNMu7e2yNNu3RzoMj8TM4W88jITfq7ZmPvIM1Iv-4_l2LxQcYwhqby2xGpWwzjfAnG4";
        private const string Category = "org.chromium.windows";
        private const string ChromeVersion = "120.0.0.0";
        private const int CheckinVersion = 3;
        private const string TokenPrefix = "token=";

        private readonly string checkinUrl;
        private readonly string registrationUrl;

        public GcmRegister(string checkinUrl, string registrationUrl)
        {
            this.checkinUrl = checkinUrl;
            this.registrationUrl = registrationUrl;
        }

        public async Task<GcmRegistration> Register(string appId, CancellationToken cancellationToken)
        {
            using (var httpClient = new HttpClient())
            {
                AndroidCheckinResponse checkin = await CheckIn(httpClient, cancellationToken);

                var form = new Dictionary<string, string>
                {
                    { "app", Category },
                    { "X-subtype", appId },
                    { "device", checkin.AndroidId.ToString(CultureInfo.InvariantCulture) },
                    { "sender", ServerKey },
                };

                using (var request = new HttpRequestMessage(HttpMethod.Post, registrationUrl) { Content = new FormUrlEncodedContent(form) })
                {
                    request.Headers.Authorization = new AuthenticationHeaderValue("AidLogin",
                        string.Format(CultureInfo.InvariantCulture, "{0}:{1}", checkin.AndroidId, checkin.SecurityToken));

                    using (var response = await httpClient.SendAsync(request, cancellationToken))
                    {
                        cancellationToken.ThrowIfCancellationRequested();

                        // The service answers "token=…", or "Error=…" when it refuses the device.
                        string answer = await response.Content.ReadAsStringAsync();
                        if (response.StatusCode != HttpStatusCode.OK || !answer.StartsWith(TokenPrefix, StringComparison.Ordinal))
                        {
                            throw new InvalidOperationException($"Registration at {registrationUrl} was refused: {(int)response.StatusCode} {answer}");
                        }

                        return new GcmRegistration(checkin.AndroidId, checkin.SecurityToken, answer.Substring(TokenPrefix.Length).Trim());
                    }
                }
            }
        }

        /// <summary>
        /// Checks in as a new browser-type device; the answer must carry its id and security token.
        /// </summary>
        private async Task<AndroidCheckinResponse> CheckIn(HttpClient httpClient, CancellationToken cancellationToken)
        {
            var request = new AndroidCheckinRequest
            {
                Checkin = new AndroidCheckinProto
                {
                    Type = AndroidCheckinProto.Types.DeviceType.DeviceChromeBrowser,
                    ChromeBuild = new ChromeBuildProto
                    {
                        Platform = ChromeBuildProto.Types.Platform.Win,
                        ChromeVersion = ChromeVersion,
                        Channel = ChromeBuildProto.Types.Channel.Stable,
                    },
                },
                Version = CheckinVersion,
            };

            using (var content = new ByteArrayContent(request.ToByteArray()))
            {
                content.Headers.ContentType = new MediaTypeHeaderValue("application/x-protobuf");

                using (var response = await httpClient.PostAsync(checkinUrl, content, cancellationToken))
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        throw new InvalidOperationException($"Check-in at {checkinUrl} was refused: {(int)response.StatusCode}");
                    }

                    var answer = AndroidCheckinResponse.Parser.ParseFrom(await response.Content.ReadAsByteArrayAsync());
                    if (answer.AndroidId == 0 || answer.SecurityToken == 0)
                    {
                        throw new InvalidOperationException($"Check-in at {checkinUrl} gave no device id");
                    }

                    return answer;
                }
            }
        }
    }
}
