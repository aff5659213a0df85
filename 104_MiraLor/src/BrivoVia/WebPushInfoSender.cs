/*
 * Registers a Web Push subscription with the BrivoVia applications API. It sends the endpoint URI,
 * the public key and auth secret encoded as Base64, and an encoding name.
 */
using Firebase.Cloud.Messaging;
using Firebase.Cloud.Messaging.Components.GcmDriver;
using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.BrivoVia.Data;

namespace MiraLor.BrivoVia;

public class WebPushInfoSender : IWebPushInfoSender {
    private readonly IApplications brivoVia;

    public WebPushInfoSender(IApplications brivoVia) {
        this.brivoVia = brivoVia;
    }

    public async Task Send(string uri, byte[] publicKey, byte[] authSecret, CryptEncoding cryptEncoding, CancellationToken ct) {
        // Only CryptEncoding.Aesgcm maps to "AESGCM". Every other value is sent as "unknown"
        // rather than rejected.
        string encoding = cryptEncoding switch {
            CryptEncoding.Aesgcm => "AESGCM",
            _ => "unknown"
        };

        WebPushToken payload = new() {
            EndpointUrlWithToken = uri,
            UserAuthBase64 = Convert.ToBase64String(authSecret),
            UserPublicKeyBase64 = Convert.ToBase64String(publicKey),
            Encoding = encoding
        };
        await this.brivoVia.SaveDeviceInfo(payload, ct);
    }
}
