/*
 * Code-behind that does nothing but load this user control's XAML through InitializeComponent.
 */
using System.Windows.Controls;
using SynchronizerApp.ViewModels;

namespace SynchronizerApp.Views
{
    public partial class RecentFilesView : UserControl
    {
        public RecentFilesView()
        {
            InitializeComponent();
        }
    }
}
