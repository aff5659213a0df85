/*
 * Code-behind for the wizard's finish page; the constructor only loads its XAML.
 */
using System.Windows.Controls;
using OfficeSuite.Organizer.App.Wizard.ViewModels.Pages;

namespace OfficeSuite.Organizer.App.Wizard.Views.Pages
{
    public partial class FinishPageView : UserControl
    {
        #region Constructors

        public FinishPageView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
