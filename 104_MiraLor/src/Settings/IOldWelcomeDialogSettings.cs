/*
 * Holds whether the welcome dialog has been displayed.
 */
namespace MiraLor.Settings
{
    public interface IOldWelcomeDialogSettings
    {
        bool IsWelcomeDialogDisplayed { get; set; }
    }
}
