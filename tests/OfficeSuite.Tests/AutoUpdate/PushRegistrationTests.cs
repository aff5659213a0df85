using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CheckinProto;
using Firebase.Cloud.Messaging.Gcm;
using Google.Protobuf;
using Xunit;

namespace OfficeSuite.Tests.AutoUpdate
{
    // The push registration's first step (GcmRegister, as FCMRegister calls it) against the push service played by a
    // listener on 127.0.0.1.
    public class PushRegistrationTests
    {
        private const ulong AndroidId = 4242424242424242UL;
        private const ulong SecurityToken = 9191919191919191UL;

        // Answers the check-in with the device's id and token and the registration with the answer given; keeps what
        // each request sent.
        private sealed class PushService : IDisposable
        {
            private readonly HttpListener listener = new HttpListener();

            public PushService(string registrationAnswer)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                Url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
                probe.Stop();
                listener.Prefixes.Add(Url);
                listener.Start();
                Task.Run(async () =>
                {
                    while (listener.IsListening)
                    {
                        HttpListenerContext context;
                        try { context = await listener.GetContextAsync(); }
                        catch (Exception) { return; }
                        var body = new MemoryStream();
                        context.Request.InputStream.CopyTo(body);
                        byte[] answer;
                        if (context.Request.Url.AbsolutePath == "/checkin")
                        {
                            CheckinContentType = context.Request.ContentType;
                            Checkin = AndroidCheckinRequest.Parser.ParseFrom(body.ToArray());
                            answer = new AndroidCheckinResponse { AndroidId = AndroidId, SecurityToken = SecurityToken }.ToByteArray();
                        }
                        else
                        {
                            Authorization = context.Request.Headers["Authorization"];
                            Form = Encoding.UTF8.GetString(body.ToArray());
                            answer = Encoding.UTF8.GetBytes(registrationAnswer);
                        }

                        context.Response.KeepAlive = false;
                        context.Response.ContentLength64 = answer.Length;
                        context.Response.OutputStream.Write(answer, 0, answer.Length);
                        context.Response.Close();
                    }
                });
            }

            public string Url { get; }

            public string CheckinContentType { get; private set; }

            public AndroidCheckinRequest Checkin { get; private set; }

            public string Authorization { get; private set; }

            public string Form { get; private set; }

            public void Dispose() => listener.Close();
        }

        [Fact]
        public async Task CheckInAndRegistrationGiveTheDeviceAndItsToken()
        {
            using var service = new PushService("token=gcm-token-1");

            GcmRegistration registration = await new GcmRegister(service.Url + "checkin", service.Url + "c2dm/register3")
                .Register("wp:receiver.push.com#app-1", CancellationToken.None);

            Assert.Equal("application/x-protobuf", service.CheckinContentType);
            Assert.Equal(AndroidCheckinProto.Types.DeviceType.DeviceChromeBrowser, service.Checkin.Checkin.Type);
            Assert.Equal(3, service.Checkin.Version);
            Assert.Equal($"AidLogin {AndroidId}:{SecurityToken}", service.Authorization);
            var form = service.Form.Split('&').Select(pair => pair.Split('='))
                .ToDictionary(pair => Uri.UnescapeDataString(pair[0]), pair => Uri.UnescapeDataString(pair[1].Replace('+', ' ')));
            Assert.Equal("wp:receiver.push.com#app-1", form["X-subtype"]);
            Assert.Equal(AndroidId.ToString(), form["device"]);
            Assert.False(string.IsNullOrEmpty(form["app"]));
            Assert.False(string.IsNullOrEmpty(form["sender"]));

            Assert.Equal(AndroidId, registration.AndroidId);
            Assert.Equal(SecurityToken, registration.SecurityToken);
            Assert.Equal("gcm-token-1", registration.Token);
        }

        // A refused registration fails the caller's registration, which the GCM client retries after its back-off.
        [Fact]
        public async Task RefusedRegistrationThrows()
        {
            using var service = new PushService("Error=PHONE_REGISTRATION_ERROR");

            var error = await Assert.ThrowsAsync<InvalidOperationException>(() =>
                new GcmRegister(service.Url + "checkin", service.Url + "c2dm/register3").Register("wp:receiver.push.com#app-2", CancellationToken.None));
            Assert.Contains("PHONE_REGISTRATION_ERROR", error.Message);
        }
    }
}
