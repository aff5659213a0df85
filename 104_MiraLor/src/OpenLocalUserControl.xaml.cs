/*
 * WPF user control code-behind whose only logic is loading its XAML layout.
 */
using System.Windows.Controls;

namespace MiraLor
{
    /// <summary>
    /// Interaction logic for OpenLocalUserControl.xaml
    /// </summary>
    public partial class OpenLocalUserControl : UserControl
    {
        #region Constructor

        public OpenLocalUserControl()
        {
            // Builds the element tree declared in the XAML.
            InitializeComponent();
        }

        #endregion
    }
}
