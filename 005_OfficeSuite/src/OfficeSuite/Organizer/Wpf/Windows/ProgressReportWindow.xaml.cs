/*
 * Modal progress dialog that shows a percentage and a description, and turns every close attempt
 * into a cancellation request until CanClose is set. A blocked close, including one from the
 * Cancel button, shows the cancelling text, disables Cancel and raises Cancelled.
 * OperationCompleted swaps the Cancel button for a default OK button. The IProgressReportWindow
 * members forward explicitly to the base window.
 */
using System;
using System.ComponentModel;
using System.Windows;
using QuareFen.Localization.Resources;
using QuareFen.Wpf.Dialogs;

namespace OfficeSuite.Organizer.Wpf.Windows
{
    /// <summary>
    /// Interaction logic for ProgressReportWindow.xaml
    /// </summary>
    public partial class ProgressReportWindow : DialogWindow2, IProgressReportWindow
    {
        public event EventHandler<EventArgs> Cancelled;

        /// <summary>
        /// While false, Closing is cancelled, so the window can only close after this is set to
        /// true.
        /// </summary>
        public bool CanClose { get; set; }

        /// <summary>
        /// For example, 45 of 200 shows 22.
        /// </summary>
        public void SetProgress(int value, int total)
        {
            ProgressControl.Progress = CalculatePercentige(value, total);
        }

        public ProgressReportWindow()
        {
            InitializeComponent();
            Closing += ProgressReportWindow_Closing;
        }

        public string Description
        {
            get
            {
                return ProgressControl.Text;
            }
            set
            {
                ProgressControl.Text = value;
            }
        }

        public void OperationCompleted()
        {
            CancelButton.Visibility = Visibility.Collapsed;
            OkButton.Visibility = Visibility.Visible;
            // Making OK the default lets Enter dismiss the finished dialog.
            OkButton.IsDefault = true;
        }

        private void ProgressReportWindow_Closing(object sender, CancelEventArgs e)
        {
            // Each blocked attempt raises Cancelled again, for example a second click on the title
            // bar close button.
            if (!this.CanClose)
            {
                this.Cancel();
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Goes through Close so the Closing handler decides between cancelling and closing.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Cancel()
        {
            ProgressControl.Text = SharedStrings.Cancelling;
            CancelButton.IsEnabled = false;
            this.Cancelled?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Truncates toward zero, for example 2 of 3 gives 66. A total of zero gives 0.
        /// </summary>
        private int CalculatePercentige(int value, int total)
        {
            if (total == 0)
                return 0;
            // The result is not clamped, so 5 of 4 gives 125.
            return (int)((double)value / (double)total * 100);
        }

        #region IProgressReportWindow
        /// <summary>
        /// These explicit implementations forward to the base window members of the same name.
        /// </summary>
        string IProgressReportWindow.Title
        {
            get { return base.Title; }
            set { base.Title = value; }
        }

        System.Windows.Threading.Dispatcher IProgressReportWindow.Dispatcher => base.Dispatcher;

        Window IProgressReportWindow.Owner { get => base.Owner; set => base.Owner = value; }

        void IProgressReportWindow.Close() => base.Close();

        bool? IProgressReportWindow.ShowDialog() => base.ShowDialog();
        #endregion
    }
}
