using System;
using System.IO;
using MiraLor.Settings;
using OfficeSuite.Settings;
using QuareFen.Wpf.Controls.Popups.Helpers;
using Xunit;

namespace OfficeSuite.Tests.DocumentFramework
{
    public class InfoPopupSettingsServiceTests
    {
        [Fact]
        public async System.Threading.Tasks.Task SeenPopupStaysSeenInTheSharedSettingsAndOthersReadUnseen()
        {
            string folder = Path.Combine(Path.GetTempPath(), "officesuite-popups-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                string file = Path.Combine(folder, "shared.db");
                using (var repository = new SharedSettingsRepository(file, null))
                {
                    var service = new InfoPopupSettingsService(repository);
                    await service.SavePopupState("BetaChannelInfoCallout860", InfoPopupState.Seen);
                    await service.SavePopupState("OtherCallout", InfoPopupState.Unseen);
                }

                using (var reopened = new SharedSettingsRepository(file, null))
                {
                    var service = new InfoPopupSettingsService(reopened);
                    Assert.Equal(InfoPopupState.Seen, service.ReadPopupState("BetaChannelInfoCallout860"));
                    Assert.Equal(InfoPopupState.Unseen, service.ReadPopupState("BetaChannelInfoCalloutHomeScreen860"));
                }
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
