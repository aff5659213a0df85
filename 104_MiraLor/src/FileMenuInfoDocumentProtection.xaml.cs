/*
 * Code-behind for a user control that only loads its XAML-defined content and has no logic of its
 * own.
 */
using System.Windows.Controls;

namespace MiraLor
{
    /// <summary>
    /// Interaction logic for FileMenuInfoDocumentProtection.xaml
    /// </summary>
    public partial class FileMenuInfoDocumentProtection : UserControl
    {
        public FileMenuInfoDocumentProtection()
        {
            this.InitializeComponent();
        }
    }
}
