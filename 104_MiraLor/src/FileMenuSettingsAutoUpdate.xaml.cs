/*
 * Code-behind for a WPF user control whose only logic is loading its markup on construction.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;

namespace MiraLor
{
    /// <summary>
    /// Interaction logic for FileMenuSettingsAutoUpdate.xaml
    /// </summary>
    public partial class FileMenuSettingsAutoUpdate : UserControl
    {
        public FileMenuSettingsAutoUpdate()
        {
            // Loads the markup and connects named elements, which remain null if this call is
            // skipped.
            InitializeComponent();
        }
    }
}
