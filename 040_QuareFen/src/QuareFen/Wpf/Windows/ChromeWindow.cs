using System;
using System.Windows;
using System.Windows.Input;

namespace QuareFen.Wpf.Windows
{
    /// <summary>The caption buttons that a chrome window shows besides Close.</summary>
    [Flags]
    public enum ChromeWindowStyles
    {
        No = 0,
        MinimizeBoxVisible = 1,
        MaximizeBoxVisible = 2
    }

    public static class ChromeWindowCommands
    {
        /// <summary>Opens the window's system menu at the point given (in the window), or below the caption.</summary>
        public static readonly RoutedUICommand ShowSystemMenu = new RoutedUICommand("Show system menu", nameof(ShowSystemMenu), typeof(ChromeWindowCommands));
    }

    /// <summary>
    /// A window whose caption the suite draws itself (a title bar such as StandardTitleBar): it
    /// says which caption buttons show and answers the title bar's system-menu command.
    /// </summary>
    public class ChromeWindow : Window
    {
        public static readonly DependencyProperty ChromeWindowStylesProperty = DependencyProperty.Register(
            nameof(ChromeWindowStyles), typeof(ChromeWindowStyles), typeof(ChromeWindow),
            new PropertyMetadata(ChromeWindowStyles.MinimizeBoxVisible | ChromeWindowStyles.MaximizeBoxVisible));

        public ChromeWindow()
        {
            CommandBindings.Add(new CommandBinding(ChromeWindowCommands.ShowSystemMenu, OnShowSystemMenu));
        }

        public ChromeWindowStyles ChromeWindowStyles
        {
            get => (ChromeWindowStyles)GetValue(ChromeWindowStylesProperty);
            set => SetValue(ChromeWindowStylesProperty, value);
        }

        private void OnShowSystemMenu(object sender, ExecutedRoutedEventArgs e)
        {
            Point position = e.Parameter is Point point ? point : new Point(0, SystemParameters.WindowCaptionHeight);
            SystemCommands.ShowSystemMenu(this, PointToScreen(position));
            e.Handled = true;
        }
    }

    /// <summary>The suite's window.</summary>
    public class OfficeSuiteWindow : ChromeWindow
    {
    }
}
