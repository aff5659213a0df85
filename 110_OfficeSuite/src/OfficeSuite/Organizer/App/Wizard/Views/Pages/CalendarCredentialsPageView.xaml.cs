/*
 * Code-behind for the wizard's calendar credentials page; it only loads its XAML layout.
 */
using System.Windows.Controls;
using OfficeSuite.Organizer.App.Wizard.ViewModels.Pages;

namespace OfficeSuite.Organizer.App.Wizard.Views.Pages
{
    public partial class CalendarCredentialsPageView : UserControl
    {
        #region Constructors

        public CalendarCredentialsPageView()
        {
            InitializeComponent();
        }
        #endregion


    }
}
