using System;
using System.IO;
using MiraLor.Controls.Dialogs.AIAnnouncement;
using MiraLor.Controls.Dialogs.Consumables;
using MiraLor.DialogServices.Parameters;
using MiraLor.Utils.Analytics;
using OfficeSuite.InterProcessCommunication;
using OfficeSuite.Settings;
using Prism.Events;
using QuareFen.Wpf.PubSubEvents;
using Xunit;

namespace OfficeSuite.Tests.DialogFramework
{
    public class AIAndConsumablesDialogsTests
    {
        [Fact]
        public void TheAIAnnouncementIsShownOnceAndTryNowTellsTheAssistantAndCloses()
        {
            string folder = Path.Combine(Path.GetTempPath(), "officesuite-ai-announcement-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                string file = Path.Combine(folder, "shared.db");
                var events = new EventAggregator();
                int actionsTaken = 0;
                events.GetEvent<AIFreeDialogActionTakenEvent>().Subscribe(() => actionsTaken++);
                using (var repository = new SharedSettingsRepository(file, null))
                {
                    var permission = new AIAnnouncementDialogPermissionChecker(repository);
                    Assert.True(permission.ShouldDisplay());
                    var announcement = new AIAnnouncementDialogViewModel(events, permission, new MSGA4AnalyticsImpl(null, null, false));
                    int closed = 0;
                    announcement.RequestClose += result => closed++;

                    announcement.OnDialogOpened(new AIAnnouncementDialogParameters("auto"));
                    Assert.False(permission.ShouldDisplay());
                    Assert.Equal(0, actionsTaken);

                    announcement.TryNowCommand.Execute(null);
                    Assert.Equal(1, actionsTaken);
                    Assert.Equal(1, closed);
                }

                using (var reopened = new SharedSettingsRepository(file, null))
                {
                    Assert.False(new AIAnnouncementDialogPermissionChecker(reopened).ShouldDisplay());
                }
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ABoughtPackTellsTheOtherProcessesOfItsOwnConsumableOnly()
        {
            Assert.Equal(CrossProcessEventTypes.TextAIConsumableUpdate, ConsumableIdFactory.GetAIConsumableId().ToCrossProcessEventType());
            Assert.Equal(CrossProcessEventTypes.TorlatixConsumableUpdate, ConsumableIdFactory.GetTorlatixConsumableId().ToCrossProcessEventType());
            Assert.Throws<ArgumentException>(() => new ConsumableID("storage", "Storage").ToCrossProcessEventType());
        }
    }
}
