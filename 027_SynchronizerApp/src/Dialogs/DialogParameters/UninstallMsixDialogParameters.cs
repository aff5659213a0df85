/*
 * Parameters for the MSIX uninstall dialog; InstallationGuard sets IsSideLoading according to
 * which sideloaded flavour it found.
 */
using QuareFen.Framework.Wpf.DialogService;

namespace SynchronizerApp.Dialogs.DialogParameters
{
    internal class UninstallMsixDialogParameters : IDialogParameters
    {
        public UninstallMsixDialogParameters(bool isSideLoading)
        {
            IsSideLoading = isSideLoading;
        }
        public bool IsSideLoading { get; }
    }
}
