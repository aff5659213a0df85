/*
 * Account wizard pages, declared in sequence from Welcome through Finished; None is zero.
 */
namespace GalreRex.Mail.Wpf.Core
{
    public enum WizardView
    {
        None = 0,
        Welcome,
        Connect,
        Chooser,
        Standard,
        OAuth,
        Advanced,
        OneLastStep,
        Finished
    }
}
