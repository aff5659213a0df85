/*
 * Exposes two parameterless activation calls, ActivateExtendLicense and ActivateWinbackPromo.
 */
namespace MiraLor.Controls.Dialogs.Winback
{
    public interface IWinbackActivator
    {
        void ActivateExtendLicense();

        void ActivateWinbackPromo();
    }
}
