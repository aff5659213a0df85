/*
 * Closed forms of WindowCommandsBehavior for the main, compose and account-settings windows, each
 * with its own attached properties.
 */
using GalreRex.Mail.Wpf.Core;

namespace GalreRex.Mail.Wpf.Behaviors
{
    public class MainWindowCommandsBehavior : WindowCommandsBehavior<IMainWindowCommands> { }

    public class ComposeWindowCommandsBehavior : WindowCommandsBehavior<IComposeWindowCommands> { }

    public class AccountSettingsWindowCommandsBehavior : WindowCommandsBehavior<IAccountSettingsWindowCommands> { }
}
