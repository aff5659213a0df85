using System.Windows;
using System.Windows.Controls;

namespace MiraLor
{
    /// <summary>
    /// UserControl which shows information about the active file.
    /// </summary>
    public partial class FileInfoControl : UserControl
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public FileInfoControl()
        {
            // Loads the XAML content; the markup declares no child elements, so nothing else is
            // set up here.
            this.InitializeComponent();
        }
    }
}
