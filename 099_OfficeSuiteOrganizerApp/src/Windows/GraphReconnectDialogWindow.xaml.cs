using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Organizer.App.Windows
{
    /// <summary>
    /// Interaction logic for GraphReconnectDialogWindow.xaml
    /// </summary>
    public partial class GraphReconnectDialogWindow : Window
    {
        /// <summary>
        /// Derives from Window, unlike the DialogWindow2-based dialogs here.
        /// </summary>
        public GraphReconnectDialogWindow()
        {
            InitializeComponent();
        }
    }
}
