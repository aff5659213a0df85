using System.Collections.Generic;
using System.Linq;
using GalreRex.DesktopNotifications;
using Microsoft.Toolkit.Uwp.Notifications;
using Xunit;

namespace OfficeSuite.Tests.Notifications
{
    public class DesktopNotifierTests
    {
        [Fact]
        public void Toast_CarriesTitleTextLogoAndItsDataForTheClick()
        {
            var shown = DesktopNotificationManagerCompat.CreateToastNotifier().Shown;
            int before = shown.Count;

            new ToastDesktopNotifier().Show(new DesktopNotificationContext
            {
                Title = "New mail",
                Text = "From Ada",
                Data = new[] { new KeyValuePair<string, string>("ImagePath", "C:/logo.png"), new KeyValuePair<string, string>("MessageId", "42") },
            });

            // Other tests' toasts may be shown at the same time: this one is the toast from Ada.
            string xml = shown.Skip(before).Select(t => t.Content.GetXml()).Single(x => x.Contains("From Ada"));
            Assert.Contains("<text>New mail</text><text>From Ada</text>", xml);
            Assert.Contains("src=\"C:/logo.png\"", xml);
            Assert.Contains("MessageId", xml);
        }
    }
}
