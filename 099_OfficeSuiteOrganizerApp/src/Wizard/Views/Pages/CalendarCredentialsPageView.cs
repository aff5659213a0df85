/*
 * Code-behind for the calendar credentials wizard page, which does nothing beyond loading its
 * XAML-defined content in the constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Organizer.App.Wizard.Views.Pages
{
	/// <summary>
	/// Interaction logic for CalendarCredentialsPageView.xaml
	/// </summary>
	public partial class CalendarCredentialsPageView : UserControl
    {
        public CalendarCredentialsPageView()
        {
            InitializeComponent();
        }
    }
}
