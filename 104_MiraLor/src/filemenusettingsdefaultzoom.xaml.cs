/*
 * Code-behind for a user control whose constructor only loads its XAML-defined layout through
 * InitializeComponent.
 */
using System.Windows.Controls;


namespace MiraLor
{
    /// <summary>
    /// Interaction logic for FileMenuSettingsDefaultZoom.xaml
    /// </summary>
    public partial class FileMenuSettingsDefaultZoom : UserControl
    {
        public FileMenuSettingsDefaultZoom()
        {
            InitializeComponent();
        }
    }
}
