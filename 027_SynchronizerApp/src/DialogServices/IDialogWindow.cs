using System;
using System.ComponentModel;
using System.Windows;

namespace QuareFen.Framework.Wpf.DialogService
{
    /// <summary>
    /// Provides an way to show an dialog, that is abstracted from the one in wpf.
    /// </summary>
    public interface IDialogWindow
    {
        /// <summary>
        /// Mirrors members of the WPF window, so a Window subclass can implement this without extra
        /// code.
        /// </summary>
        object Content { get; set; }
        Window Owner { get; set; }
        object DataContext { get; set; }

        Style Style { get; set; }

        event RoutedEventHandler Loaded;
        event EventHandler Closed;

        event CancelEventHandler Closing;

        void Close();

        void Show();
        /// <summary>
        /// Returns null, true or false as the WPF dialog result.
        /// </summary>
        bool? ShowDialog();
    }
}
