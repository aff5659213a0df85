/*
 * Code-behind for a user control whose constructor only loads its XAML layout and adds no behavior
 * of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace MiraLor.Controls.Dialogs.MultiplePlans
{
    /// <summary>
    /// Interaction logic for SignInOrContinueControl.xaml
    /// </summary>
    public partial class SignInOrContinueControl : UserControl
    {
        public SignInOrContinueControl()
        {
            InitializeComponent();
        }
    }
}
