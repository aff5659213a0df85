/*
 * Contract with one async method that runs the email consent flow and returns a Task.
 */
using System.Threading.Tasks;

namespace MiraLor.Controls.Dialogs.EmailConsent
{
    public interface IEmailConsentDialogProvider
    {
        Task ExecuteEmailConsent();
    }
}
