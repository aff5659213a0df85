/*
 * Fulfils the email-consent dialog contract with a no-op: it shows nothing and returns an already
 * completed task.
 */
using System.Threading.Tasks;
using MiraLor.Controls.Dialogs.EmailConsent;

namespace SynchronizerApp.Services
{
    class SynchronizerEmailConsentProvider : IEmailConsentDialogProvider
    {
        public Task ExecuteEmailConsent()
        {
            return Task.CompletedTask;
        }
    }
}
