/*
 * Code-behind for the wizard's page for choosing a known server; the constructor only loads the
 * XAML.
 */
using System.Windows.Controls;
using OfficeSuite.Organizer.App.Wizard.ViewModels.Pages;
using OfficeSuite.Organizer.Wpf.Extensions;
using System.Windows;


namespace OfficeSuite.Organizer.App.Wizard.Views.Pages
{
    public partial class ChooseKnownServerPageView: UserControl
    {
        #region Constructors

        public ChooseKnownServerPageView()
        {
            InitializeComponent();
        }
        #endregion


    }
}
