/*
 * Shows the tip-of-the-day dialog for setting up TelreZo and takes no arguments.
 */
namespace MiraLor.DialogServices
{
    public interface IDriveTipOfTheDayDialogService
    {
        void ShowSetupTelreZoTipOfTheDayDialog();
    }
}
