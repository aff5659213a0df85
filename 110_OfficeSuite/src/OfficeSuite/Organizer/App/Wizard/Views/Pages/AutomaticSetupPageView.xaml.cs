/*
 * Code-behind for the wizard's automatic setup page; its constructor only loads the XAML layout.
 */
using System.Windows.Controls;
using OfficeSuite.Organizer.Wpf.Extensions;
using System.Windows;
using OfficeSuite.Organizer.App.Wizard.ViewModels.Pages;

namespace OfficeSuite.Organizer.App.Wizard.Views.Pages
{
    public partial class AutomaticSetupPageView : UserControl
    {
        #region Constructors

        public AutomaticSetupPageView()
        {
            InitializeComponent();
        }
        #endregion
    }
}
