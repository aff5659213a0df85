/*
 * Creates a WPF compose Window from a given mail composition context.
 */
using System.Windows;

namespace GalreRex.Mail.Wpf.Core
{
    public interface IComposeWindowFactory
    {
        Window CreateComposeWindow(MailCompositionContext context);
    }
}
