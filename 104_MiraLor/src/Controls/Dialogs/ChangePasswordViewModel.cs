/*
 * Changes the signed-in user's password through the injected service's API, passing the old and
 * new passwords plus the current user's credentials.
 */
using System.Threading;
using System.Threading.Tasks;
using QuareFen.BrivoVia;
using OfficeSuite.BrivoVia.Contracts;
using Prism.Mvvm;

namespace MiraLor.Controls.Dialogs;

internal class ChangePasswordViewModel : BindableBase, IChangePasswordViewModel
{
    private readonly IBrivoViaService brivoViaService;

    public ChangePasswordViewModel(IBrivoViaService brivoViaService)
    {
        this.brivoViaService = brivoViaService;
    }

    public async Task ChangePassword(string oldPassword, string newPassword, CancellationToken cancellationToken)
    {
        // Read on each call, so the account and token belong to whoever is signed in at that
        // moment.
        var user = brivoViaService.User;
        await brivoViaService.Api.ChangePassword(oldPassword, newPassword, user.Account, user.Token, cancellationToken);
    }
}
