/*
 * Code-behind for a user control that only builds its XAML-defined layout when constructed, with
 * no state or event handlers.
 */
using System.Windows;
using System.Windows.Controls;
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Organizer.App.Views.AccountSettings
{
    /// <summary>
    /// Interaction logic for GraphSettingsView.xaml
    /// </summary>
    public partial class GraphSettingsView : UserControl
    {
        public GraphSettingsView()
        {
            InitializeComponent();
        }
    }
}
