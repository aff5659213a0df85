/*
 * Internal contract for an async password change that takes the old and new password plus a
 * cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace MiraLor.Controls.Dialogs
{
    internal interface IChangePasswordViewModel
    {
        Task ChangePassword(string oldPassword, string newPassword, CancellationToken cancellationToken);
    }
}
