/*
 * Code-behind for the welcome view; its constructor only loads the XAML and adds no logic of its
 * own.
 */
using OfficeSuite;
using System.Windows.Controls;

namespace MiraLor.Controls.Dialogs.Welcome
{
    /// <summary>
    /// Interaction logic for OfficeSuiteWelcomeView.xaml
    /// </summary>
    public partial class OfficeSuiteWelcomeView : UserControl
    {
        #region Methods
        public OfficeSuiteWelcomeView()
        {
            InitializeComponent();
        }
        #endregion
    }
}
