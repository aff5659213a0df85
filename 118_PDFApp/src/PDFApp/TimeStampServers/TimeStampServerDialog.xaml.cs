/*
 * Code-behind for the time-stamp server dialog, whose constructor only loads the layout declared
 * in XAML.
 */
using MiraLor;
using System.Windows.Controls;

namespace PDFApp.TimeStampServers
{
    /// <summary>
    /// Interaction logic for TimeStampServerDialog.xaml
    /// </summary>
    public partial class TimeStampServerDialog : DialogWindowBase
    {
        public TimeStampServerDialog()
        {
            InitializeComponent();
        }
    }
}
