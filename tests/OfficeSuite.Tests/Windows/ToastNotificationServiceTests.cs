using System.Linq;
using OfficeSuite.Tests.QuareFen;
using QuareFen.Windows.Notifications;
using Xunit;

namespace OfficeSuite.Tests.Windows
{
    public class ToastNotificationServiceTests
    {
        [Fact]
        public void AProgressToastIsShownUpdatedAndHidden()
        {
            var service = new ToastNotificationService(new RecordingLogger());
            var toast = new ProgressToastNotification("download-1", "downloads") { Title = "Fonts", ProgressValue = 0.25, ProgressStatus = "Downloading" };
            var notifier = global::Windows.UI.Notifications.ToastNotificationManager.CreateToastNotifier();

            service.ShowProgressToast(toast);
            Assert.Equal("25%", notifier.Shown.Single(t => t.Tag == "download-1").Data.Values["progressValueString"]);

            toast.ProgressValue = 0.5;
            service.UpdateProgressToast(toast);
            Assert.Equal("0.5", notifier.Shown.Single(t => t.Tag == "download-1").Data.Values["progressValue"]);

            service.HideProgressToast(toast);
            Assert.DoesNotContain(notifier.Shown, t => t.Tag == "download-1");
        }
    }
}
