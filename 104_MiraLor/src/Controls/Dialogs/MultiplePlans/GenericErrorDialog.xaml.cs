/*
 * Code-behind for a generic error window. Apart from loading its markup, its only behavior is
 * closing itself when its button is clicked.
 */
using System.Windows;

namespace MiraLor.Controls.Dialogs.MultiplePlans
{
    /// <summary>
    /// Interaction logic for GenericErrorDialog.xaml
    /// </summary>
    public partial class GenericErrorDialog : TileWindow
    {
        public GenericErrorDialog()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
