/*
 * Declares two shared routed commands for closing a callout and for learning more about it.
 */
using System.Windows.Input;

namespace QuareFen.Wpf.Controls.Callouts
{
    public static class CalloutCommands
    {
        public static readonly RoutedCommand CloseCommand = new RoutedCommand();
        public static readonly RoutedCommand LearnMoreCommand = new RoutedCommand();
    }
}
