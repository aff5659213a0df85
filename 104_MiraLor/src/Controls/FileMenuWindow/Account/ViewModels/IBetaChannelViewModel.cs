/*
 * Disposable view model whose settable IsBetaUser property holds an UpdateChannel value rather
 * than a bool.
 */
using QuareFen.Configuration.Installer;

namespace MiraLor.Controls.FileMenuWindow.Account.ViewModels
{
    public interface IBetaChannelViewModel : System.IDisposable
    {
        UpdateChannel IsBetaUser { get; set; }
    }
}
