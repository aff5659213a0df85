/*
 * Code-behind for a user control that only loads its XAML-defined content and adds no behavior of
 * its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace PDFEditorApp.Views.FileMenu.Create
{
    /// <summary>
    /// Interaction logic for FileMenuCreate.xaml
    /// </summary>
    public partial class FileMenuCreate : UserControl
    {
        public FileMenuCreate()
        {
            InitializeComponent();
        }
    }
}
