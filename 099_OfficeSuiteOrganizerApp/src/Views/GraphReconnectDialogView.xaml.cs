/*
 * Code-behind for the reconnect dialog's content; it only loads its XAML.
 */
using System.Windows.Controls;

namespace OfficeSuite.Organizer.App.Views
{
    public partial class GraphReconnectDialogView : UserControl
    {
        public GraphReconnectDialogView()
        {
            InitializeComponent();
        }
    }
}
