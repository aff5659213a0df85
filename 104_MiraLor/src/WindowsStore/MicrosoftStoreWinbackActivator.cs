/*
 * Winback activator for the Store build in which both activations do nothing.
 */
namespace MiraLor.WindowsStore;

using MiraLor.Controls.Dialogs.Winback;

internal class MicrosoftStoreWinbackActivator : IWinbackActivator
{
    public void ActivateExtendLicense()
    {
    }

    public void ActivateWinbackPromo()
    {
    }
}
