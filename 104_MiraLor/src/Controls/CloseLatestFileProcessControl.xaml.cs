/*
 * Code-behind for a user control that only loads its XAML-defined content through
 * InitializeComponent and adds no behaviour of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using MiraLor;

namespace MiraLor.Controls
{
    /// <summary>
    /// Interaction logic for CloseLatestFileProcessControl.xaml
    /// </summary>
    public partial class CloseLatestFileProcessControl : System.Windows.Controls.UserControl
    {
        public CloseLatestFileProcessControl()
        {
            InitializeComponent();
        }
    }
}
