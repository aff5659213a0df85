/*
 * Code-behind for a dialog window: accept sets a true dialog result before closing, cancel only
 * closes, and any close cancels the running operation of an AIAssistantViewModel found in the
 * window's DataContext.
 */
using QuareFen.Wpf.Dialogs;
using System;
using System.Windows;

namespace MiraLor.Controls.Dialogs.AIAssistant
{
    /// <summary>
    /// Interaction logic for AIAssistantDialog.xaml
    /// </summary>
    public partial class AIAssistantDialog : DialogWindow2
    {
        public AIAssistantDialog()
        {
            InitializeComponent();
            this.Closed += AIAssistantDialog_Closed;
        }

        private void AcceptButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            this.Close();
        }

        private void xCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        private void AIAssistantDialog_Closed(object sender, EventArgs e)
        {
            // Closed is raised however the window closes, so the cancel reaches the view model on
            // the title-bar close too, not only via the buttons.
            if (sender is FrameworkElement frameworkElement && 
                frameworkElement.DataContext is AIAssistantViewModel aiAssistantViewModel)
            {
                aiAssistantViewModel.CancelCurrentOperation();
            }
        }
    }
}
