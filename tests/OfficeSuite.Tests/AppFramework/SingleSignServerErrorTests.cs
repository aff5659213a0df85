using System;
using System.IO;
using MiraLor.Logging;
using OfficeSuite.BrivoVia.Data;
using Quarefen.PublisherStorage.Settings;
using QuareFen.Telemetry;
using QuareFen.Windows.SingleSign;
using Xunit;

namespace OfficeSuite.Tests.AppFramework
{
    /// <summary>
    /// A sign-out forced by a server error is kept in the publisher's shared settings until the
    /// next sign-in, so every program can ask the user to sign in again.
    /// </summary>
    public class SingleSignServerErrorTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "officesuite-singlesign-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void ServerErrorSignOutIsKeptUntilTheNextSignIn()
        {
            Directory.CreateDirectory(folder);
            using var settingsStore = new PublisherSettingsStore(Path.Combine(folder, "Settings.json"));
            using var store = new SingleSignStoreDecorator(
                new SingleSignStore(Path.Combine(folder, "SingleSign.json"), new Logger(), new NullTelemetry()), settingsStore);

            store.MarkSignedOutDueToServerError();
            using (var otherProgram = new PublisherSettingsStore(Path.Combine(folder, "Settings.json")))
            {
                Assert.True(otherProgram.Read().SignedOutBecauseOfServerError);
            }

            store.Save("account", "token", LoginKind.email);
            Assert.False(settingsStore.Read().SignedOutBecauseOfServerError);
            Assert.Equal("account", store.Read()?.AccountId);
        }
    }
}
