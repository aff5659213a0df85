/*
 * Code-behind for the finish wizard page; the constructor only loads the XAML content, with no
 * further logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Organizer.App.Wizard.Views.Pages
{
	/// <summary>
	/// Interaction logic for FinishPageView.xaml
	/// </summary>
	public partial class FinishPageView : UserControl
    {
        public FinishPageView()
        {
            InitializeComponent();
        }
    }
}
