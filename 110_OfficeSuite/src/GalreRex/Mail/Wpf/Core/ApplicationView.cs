/*
 * Lists the top-level application views, with None explicitly set to zero as the default.
 */
namespace GalreRex.Mail.Wpf.Core
{
    public enum ApplicationView
    {
        None = 0,
        MailView, 
        AccountSetupView
    }
}
