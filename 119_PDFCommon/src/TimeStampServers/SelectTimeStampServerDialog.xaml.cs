/*
 * Code-behind for a dialog window; its constructor only loads the layout declared in XAML.
 */
using System.Windows;
using System.Windows.Controls;
using QuareFen.Wpf.Dialogs;

namespace PDFCommon.TimeStampServers
{
    public partial class SelectTimeStampServerDialog : DialogWindow
    {
        public SelectTimeStampServerDialog()
        {
            InitializeComponent();
        }
    }
}
