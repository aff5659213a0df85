/*
 * String constants for two activate-with-key modes, and each value equals its own field name.
 */
namespace MiraLor.Controls.Dialogs.ActivateWithKeyWizard
{
    public static class ActivateWithKeyMode
    {
        public const string ActivateWithKey = "ActivateWithKey";

        public const string MandatoryKeySubscription = "MandatoryKeySubscription";
    }
}
