/*
 * Data holder with a single settable Successful flag.
 */
namespace GalreRex.Mail.Wpf.Messages
{
    public class AccountWizardFinished
    {
        public bool Successful { get; set; }
    }
}
