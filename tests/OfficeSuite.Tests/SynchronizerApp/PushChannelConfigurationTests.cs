using System;
using System.Collections.Generic;
using MiraLor.TagManager.Providers;
using OfficeSuite.TagManager.GarnoVia.Types;
using OfficeSuite.TagManager.Synchronizer;
using QuareFen.Core.Contracts;
using QuareFen.Platform;
using QuareFen.Windows;
using SynchronizerApp.TagManager;
using Xunit;

namespace OfficeSuite.Tests.SynchronizerApp
{
    /// <summary>
    /// The synchroniser's push channels as its start reads them from the edition's tag manager provider.
    /// </summary>
    public class PushChannelConfigurationTests
    {
        // A desktop install (Mono has no package identity to ask the system for).
        static PushChannelConfigurationTests() => DeploymentTypeDetector.RegisterDetectAction(() => DeploymentType.Desktop);

        [Fact]
        public void TheTagManagerChoosesThePushChannelsEachByDefaultTheEditions()
        {
            var remote = new Remote();
            using var provider = new UwpTagManagerConfigProvider(false, () => new Owned<ITagManagerProxy>(remote, remote), null);

            SynchronizerConfiguration defaults = provider.GetSynchronizerConfiguration();
            Assert.Equal(SynchronizerConfiguration.DefaultUwp, defaults);

            remote.Values["UsePubNub"] = "true";
            remote.Values["UseFirebase"] = "false";
            SynchronizerConfiguration read = provider.GetSynchronizerConfiguration();
            Assert.True(read.UsePubNub);
            Assert.False(read.UseFirebase);
            Assert.False(SynchronizerConfiguration.DefaultUwp.UsePubNub);
        }

        private sealed class Remote : ITagManagerProxy, IDisposable
        {
            public readonly Dictionary<string, string> Values = new Dictionary<string, string>();
            public event EventHandler Changed { add { } remove { } }
            public void UpdateDataLayerVariable(string key, string value) { }
            public IEnumerable<KeyValuePair<string, string>> GetDataLayerVariables() => new Dictionary<string, string>();
            public bool TryGetString(string key, out string value) => Values.TryGetValue(key, out value);
            public bool TryGetBool(string key, out bool value) { value = false; return Values.TryGetValue(key, out var s) && bool.TryParse(s, out value); }
            public bool TryGetInt(string key, out int value) { value = 0; return false; }
            public bool TryGetUInt(string key, out uint value) { value = 0; return false; }
            public bool TryGetVersion(string key, out Version value) { value = null; return false; }
            public void Dispose() { }
        }
    }
}
