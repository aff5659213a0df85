/*
 * Exposes a single static RoutedCommand shared by every user of BackCommand.
 */
using System.Windows.Input;

namespace GalreRex.Mail.Wpf.RoutedCommands
{
    public static class WizardCommands
    {
        public static readonly RoutedCommand BackCommand = new RoutedCommand();
    }
}
