using System;
using Microsoft.Win32;
using OfficeSuite.Tests.BrivoVia;
using QuareFen.Core;
using Xunit;

namespace OfficeSuite.Tests.Windows
{
    [Collection(nameof(AccountServiceInstanceTests))]
    public class RegistryStoreTests
    {
        private readonly string keyPath = @"Software\OfficeSuiteTests\" + Guid.NewGuid().ToString("N");

        [Fact]
        public void ValuesWrittenAreReadBackByKind()
        {
            Assert.True(RegistryStore.TryWriteRegistry(RegistryHive.CurrentUser, keyPath, "permile", "417"));
            Assert.True(RegistryStore.TryWriteRegistry(RegistryHive.CurrentUser, keyPath, "UpdateChannel", 2));

            Assert.True(RegistryStore.TryReadRegistry(RegistryHive.CurrentUser, keyPath, "permile", out string permile));
            Assert.Equal("417", permile);
            Assert.True(RegistryStore.TryReadRegistry(RegistryHive.CurrentUser, keyPath, "UpdateChannel", out int channel));
            Assert.Equal(2, channel);
        }

        [Fact]
        public void AMissingValueOrOneOfAnotherKindReadsAsFalse()
        {
            RegistryStore.TryWriteRegistry(RegistryHive.CurrentUser, keyPath, "text", "abc");

            Assert.False(RegistryStore.TryReadRegistry(RegistryHive.CurrentUser, keyPath, "text", out int _));
            Assert.False(RegistryStore.TryReadRegistry(RegistryHive.CurrentUser, keyPath, "absent", out string absent));
            Assert.Null(absent);
            Assert.False(RegistryStore.TryWriteRegistry(RegistryHive.CurrentUser, keyPath, "null", (string)null));
        }
    }
}
