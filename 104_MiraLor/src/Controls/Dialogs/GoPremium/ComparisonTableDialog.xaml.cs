/*
 * Window for the comparison table. It explicitly implements the dialog service's window interface,
 * and each member forwards to the Window member of the same name. Because the implementation is
 * explicit, these members are reached only through the interface, so the service drives the window
 * without the class adding public members.
 */
namespace MiraLor.Controls.Dialogs.GoPremium
{
    /// <summary>
    /// Interaction logic for ComparisonTableDialog.xaml
    /// </summary>
    public partial class ComparisonTableDialog : TileWindow, QuareFen.Framework.Wpf.DialogService.IDialogWindow
    {
        public ComparisonTableDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each accessor adds or removes the handler on the window's own event, so handlers
        /// subscribed through the interface fire exactly like direct subscribers.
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

        event System.ComponentModel.CancelEventHandler QuareFen.Framework.Wpf.DialogService.IDialogWindow.Closing
        {
            add => Closing += value;
            remove => Closing -= value;
        }

        /// <summary>
        /// These properties pass straight through, so a value set through the interface is the
        /// window's own Content, Owner, DataContext or Style.
        /// </summary>
        object QuareFen.Framework.Wpf.DialogService.IDialogWindow.Content { get => Content; set => Content = value; }

        System.Windows.Window QuareFen.Framework.Wpf.DialogService.IDialogWindow.Owner { get => Owner; set => Owner = value; }

        object QuareFen.Framework.Wpf.DialogService.IDialogWindow.DataContext { get => DataContext; set => DataContext = value; }

        System.Windows.Style QuareFen.Framework.Wpf.DialogService.IDialogWindow.Style { get => Style; set => Style = value; }

        void QuareFen.Framework.Wpf.DialogService.IDialogWindow.Close()
        {
            Close();
        }

        void QuareFen.Framework.Wpf.DialogService.IDialogWindow.Show()
        {
            Show();
        }

        /// <summary>
        /// Returns the window's modal result; like Window.ShowDialog, it does not return until the
        /// window closes.
        /// </summary>
        bool? QuareFen.Framework.Wpf.DialogService.IDialogWindow.ShowDialog()
        {
            return ShowDialog();
        }
    }
}
