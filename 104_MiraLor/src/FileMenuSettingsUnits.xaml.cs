using System.Windows.Controls;

namespace MiraLor
{
    /// <summary>
    /// Interaction logic for FileMenuSettingsUnits.xaml
    /// </summary>
    public partial class FileMenuSettingsUnits : UserControl
    {
        /// <summary>
        /// This class only loads its markup; the visible content comes from the XAML file.
        /// </summary>
        public FileMenuSettingsUnits()
        {
            InitializeComponent();
        }
    }
}
