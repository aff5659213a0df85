/*
 * Code-behind for a StackPanel-derived control; the constructor only loads the XAML-defined
 * content, and the class adds no behavior of its own.
 */
using System.Windows.Controls;
using QuareFen.Logging;
using QuareFen.Windows;
using System.Windows;

namespace PDFCommon.TimeStampServers
{
    /// <summary>
    /// Interaction logic for TimeStamServersControl.xaml
    /// </summary>
    public partial class TimeStamServerControl : StackPanel
    {

        #region Ctor.

        public TimeStamServerControl()
        {
            InitializeComponent();
        }

        #endregion 

    }
}
