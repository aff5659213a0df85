namespace MiraLor.Controls.Dialogs
{
    /// <summary>
    /// The go-premium wizard's step ids, which its steps and the wizards' finish step are known by.
    /// </summary>
    public static class GoPremiumWizardViewModel
    {
        public enum Steps
        {
            ActivateWithKey,
            GoPremiumFinish,
            InvalidOneOff,
            Finish
        }
    }
}
