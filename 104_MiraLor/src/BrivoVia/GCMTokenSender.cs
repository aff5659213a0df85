/*
 * Registers a Firebase messaging token with the BrivoVia API by wrapping it in a
 * FirebaseTokenPayload and saving it as device info.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Firebase.Cloud.Messaging.Components.GcmDriver;
using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.BrivoVia.Data;

namespace MiraLor.BrivoVia;

public class GCMTokenSender : IGCMTokenSender {
    private readonly IBrivoVia brivoViaApi;

    public GCMTokenSender(IBrivoVia brivoViaApi) {
        this.brivoViaApi = brivoViaApi;
    }

    public async Task Send(string token, CancellationToken cancellationToken) {
        // A null or empty token throws ArgumentException before any request is made.
        if (string.IsNullOrEmpty(token)) {
            throw new ArgumentException("token is null or empty");
        }

        FirebaseTokenPayload payload = new() { FirebaseToken = token };
        await this.brivoViaApi.SaveDeviceInfo(payload, cancellationToken);
    }
}
