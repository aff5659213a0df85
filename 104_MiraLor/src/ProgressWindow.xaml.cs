/*
 * Hosts a progress dialog and exposes it to the dialog service by routing each IDialogWindow
 * member to the matching WPF window member. Before the window closes, it cancels the work of any
 * ProgressViewModelBase set as its DataContext, so closing the window stops the running operation.
 */
using System.ComponentModel;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Wpf.Dialogs;
using MiraLor.Controls.Dialogs.ViewModels;

namespace MiraLor
{
    /// <summary>
    /// Interaction logic for ProgressWindow.xaml.
    /// </summary>
    public partial class ProgressWindow : DialogWindow2, IDialogWindow
    {
        /// <summary>
        /// Creates a new progress dialog window object.
        /// </summary>
        public ProgressWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs this method before the the window is closed.
        /// </summary>
        protected override void OnBeforeClosing()
        {
            // Cancel the progress before closing the window.
            if (DataContext is ProgressViewModelBase progressViewModelBase)
            {
                // The command ignores its parameter. Cancel sets IsCancelled to true and signals
                // the token source only if LoadCancellationToken has created one; otherwise only
                // the flag changes.
                progressViewModelBase.CancelCommand.Execute(default);
            }
        }
        #region QuareFen.Framework.Wpf.DialogService.IDialogWindow Members

        /// <summary>
        /// Handlers added through the interface attach to the window's own Loaded event, so the
        /// dialog service sees the real event.
        /// </summary>
        event System.Windows.RoutedEventHandler QuareFen.Framework.Wpf.DialogService.IDialogWindow.Loaded
        {
            add => Loaded += value;
            remove => Loaded -= value;
        }

        event System.EventHandler QuareFen.Framework.Wpf.DialogService.IDialogWindow.Closed
        {
            add => Closed += value;
            remove => Closed -= value;
        }

        event CancelEventHandler QuareFen.Framework.Wpf.DialogService.IDialogWindow.Closing
        {
            add => Closing += value;
            remove => Closing -= value;
        }

        /// <summary>
        /// These explicit properties read and write the window's own values, so a view model
        /// assigned through the interface becomes the DataContext checked before closing.
        /// </summary>
        object QuareFen.Framework.Wpf.DialogService.IDialogWindow.Content
        {
            get => Content;
            set => Content = value;
        }

        System.Windows.Window QuareFen.Framework.Wpf.DialogService.IDialogWindow.Owner
        {
            get => Owner;
            set => Owner = value;
        }

        object QuareFen.Framework.Wpf.DialogService.IDialogWindow.DataContext
        {
            get => DataContext;
            set => DataContext = value;
        }

        System.Windows.Style QuareFen.Framework.Wpf.DialogService.IDialogWindow.Style
        {
            get => Style;
            set => Style = value;
        }

        /// <summary>
        /// Each method calls the same-named Window method.
        /// </summary>
        void QuareFen.Framework.Wpf.DialogService.IDialogWindow.Close() => Close();
        void QuareFen.Framework.Wpf.DialogService.IDialogWindow.Show() => Show();
        bool? QuareFen.Framework.Wpf.DialogService.IDialogWindow.ShowDialog() => ShowDialog();
        #endregion
    }
}
