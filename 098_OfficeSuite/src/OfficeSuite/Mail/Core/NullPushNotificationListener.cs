/*
 * A push notification listener that does nothing: Activate and Deactivate return at once, and
 * IdleFolderId is only stored and returned.
 */
using System;
using OfficeSuite.Mail.Core.Interfaces;
using System.Threading.Tasks;

namespace OfficeSuite.Mail.Core
{
    public class NullPushNotificationListener : IPushNotificationListener
    {
        private async Task ActivateAsync()
        {
            await Task.CompletedTask;
        }

        private async Task DeactivateAsync()
        {
            await Task.CompletedTask;
        }

        public void Activate()
        {
            // Do nothing
        }

        public void Deactivate()
        {
            // Do nothing
        }

        public int IdleFolderId { get; set; }
    }
}
