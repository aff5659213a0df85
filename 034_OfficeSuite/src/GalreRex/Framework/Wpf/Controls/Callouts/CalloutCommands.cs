/*
 * Declares two shared routed commands, one to close a callout and one for its learn-more action.
 */
using System.Windows.Input;

namespace GalreRex.Framework.Wpf.Controls.Callouts
{
    public static class CalloutCommands
    {
        public static readonly RoutedCommand CloseCommand = new RoutedCommand();
        public static readonly RoutedCommand LearnMoreCommand = new RoutedCommand();
    }
}
