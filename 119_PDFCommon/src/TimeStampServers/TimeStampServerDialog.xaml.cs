/*
 * Dialog window whose code-behind only loads its XAML; the view model assigned as DataContext
 * supplies its data.
 */
using QuareFen.Wpf.Dialogs;
using System.Windows;
using System.Windows.Controls;

namespace PDFCommon.TimeStampServers
{
    public partial class TimeStampServerDialog : DialogWindow
    {
        public TimeStampServerDialog()
        {
            InitializeComponent();
        }        
    }
}
