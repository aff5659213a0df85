using System.Windows.Controls;

namespace MiraLor.Controls.FileMenuWindow.Account.Views
{
    /// <summary>
    /// Interaction logic for LoaderControl.xaml
    /// </summary>
    public partial class LoaderControl : UserControl
    {
        public LoaderControl()
        {
            InitializeComponent();
        }
    }
}
