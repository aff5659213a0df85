using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using QuareFen.Configuration.LocalStorageSettings;
using Spreadsheet.Settings;
using Xunit;

namespace OfficeSuite.Tests.Spreadsheet
{
    /// <summary>
    /// The spreadsheet's stored settings (Spreadsheet.Settings.IApplicationSettings through its repository extensions):
    /// a value renewed under a new storage key is read back under its property name, and a listener hears property
    /// names, never the storage keys, nor the keys of another settings class in the store.
    /// </summary>
    public class SheetsSettingsTests : IDisposable
    {
        private readonly string file = Path.Combine(Path.GetTempPath(), "officesuite-sheets-" + Guid.NewGuid().ToString("N") + ".db");

        public void Dispose()
        {
            if (File.Exists(file))
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void RenewedAndObsoleteValuesAreKeptApartAndListenersHearTheirPropertyNames()
        {
            using (var repository = new SettingsRepository(file, true, null))
            {
                var heard = new List<string>();
                var done = new ManualResetEventSlim();
                using (repository.SubscribeForNotifications<IApplicationSettings>(names =>
                {
                    lock (heard)
                    {
                        heard.AddRange(names);
                    }
                    done.Set();
                }))
                {
                    repository.Write((IApplicationSettings settings) =>
                    {
                        settings.LastUserMargins = "{\"Top\":1}";
                        settings.ObsoleteLastUserMargins = new byte[] { 7 };
                    });
                    Assert.True(done.Wait(TimeSpan.FromSeconds(5)));
                }

                var read = repository.Read<IApplicationSettings>();
                Assert.Equal("{\"Top\":1}", read.LastUserMargins);
                Assert.Equal(new byte[] { 7 }, read.ObsoleteLastUserMargins);
                Assert.False(read.IsFormulaBoxExpanded);
                lock (heard)
                {
                    Assert.Equal(new[] { "LastUserMargins", "ObsoleteLastUserMargins" }, heard.OrderBy(n => n, StringComparer.Ordinal));
                }
            }
        }
    }
}
