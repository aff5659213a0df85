/*
 * Code-behind for the reminders dialog, whose only logic loads its XAML and closes on Discard.
 */
using System.Windows;
using QuareFen.Wpf.Dialogs;

namespace OfficeSuite.Calendar.Wpf.Windows.Appointments
{
    public partial class RemindersWindow : DialogWindow2
    {
        public RemindersWindow()
        {
            InitializeComponent();
        }

        private void DiscardButtonOnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
