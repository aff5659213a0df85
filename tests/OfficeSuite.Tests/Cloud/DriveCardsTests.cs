using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MiraLor.Cloud;
using MiraLor.Controls.FileMenuWindow.Common;
using MiraLor.Controls.FileMenuWindow.Open.ViewModels.OptionsViewModels;
using OfficeSuite.BrivoVia.Data;
using Xunit;

namespace OfficeSuite.Tests.Cloud
{
    public class DriveCardsTests
    {
        /// <summary>
        /// The drive counts as set up (no setup card) only for the signed-in account's synced folder, while it is on disk.
        /// </summary>
        [Fact]
        public void TheDriveIsSetUpOnlyForTheAccountsFolderOnDisk()
        {
            string folder = Path.GetTempPath();
            string missing = Path.Combine(folder, Guid.NewGuid().ToString("N"));

            Assert.True(CloudDrivesManager.IsTelreZoConfigured("me@example.com", new Locations(new TelreZoInfo("ME@example.com", folder))));
            Assert.False(CloudDrivesManager.IsTelreZoConfigured("me@example.com", new Locations(new TelreZoInfo("other@example.com", folder))));
            Assert.False(CloudDrivesManager.IsTelreZoConfigured("me@example.com", new Locations(new TelreZoInfo("me@example.com", missing))));
            Assert.False(CloudDrivesManager.IsTelreZoConfigured("me@example.com", new Locations(null)));
        }

        private sealed class Locations : ITelreZoLocations
        {
            private readonly TelreZoInfo info;

            public Locations(TelreZoInfo info)
            {
                this.info = info;
            }

            public TelreZoInfo GetTelreZoDirectory() => info;

            public TelreZoInfo GetOfficeSuiteTelreZoInfo() => info;

            public IEnumerable<string> GetCloudDirectory(FileResult fileResult) => Enumerable.Empty<string>();
        }
    }
}
