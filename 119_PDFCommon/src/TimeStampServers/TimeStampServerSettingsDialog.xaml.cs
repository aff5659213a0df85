/*
 * Dialog window whose code-behind only loads its XAML layout; its behavior comes from the
 * DataContext it is given.
 */
using QuareFen.Wpf.Dialogs;
using System.Windows;
using System.Windows.Controls;

namespace PDFCommon.TimeStampServers
{
    public partial class TimeStampServerSettingsDialog : DialogWindow
    {
        public TimeStampServerSettingsDialog()
        {
            this.InitializeComponent();
        }
    }
}
