/*
 * Code-behind for a XAML user control that only loads its markup, with no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace MiraLor.Controls.Dialogs
{
    /// <summary>
    /// Interaction logic for ThirdPartyNoConnectionControl.xaml
    /// </summary>
    public partial class ThirdPartyNoConnectionControl : UserControl
    {
        public ThirdPartyNoConnectionControl()
        {
            InitializeComponent();
        }
    }
}
