/*
 * Code-behind for a save-as user control; its constructor only loads the XAML layout.
 */
using System.Windows.Controls;
using MiraLor.Utils;

namespace MiraLor
{
    public partial class SaveAsLocalFileUserControl : UserControl
    {
        public SaveAsLocalFileUserControl()
        {
            InitializeComponent();
        }
    }
}
