/*
 * Dialog window code-behind whose constructor only builds the layout declared in its XAML through
 * InitializeComponent.
 */
using QuareFen.Wpf.Dialogs;

using System.Windows;

namespace MiraLor.Controls.Dialogs
{
    /// <summary>
    /// Interaction logic for UpdatesInfoDialog.xaml
    /// </summary>
    public partial class UpdatesInfoDialog : DialogWindow2
    {
        public UpdatesInfoDialog()
        {
            InitializeComponent();
        }
    }
}
