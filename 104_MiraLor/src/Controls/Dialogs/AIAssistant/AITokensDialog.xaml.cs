/*
 * Code-behind for the AI tokens wizard dialog; its constructor only loads the XAML-defined layout
 * through InitializeComponent.
 */
using MiraLor.Controls.Dialogs;
using System.Windows;

namespace MiraLor.Controls.Dialogs.AIAssistant
{
    /// <summary>
    /// Interaction logic for AITokensDialog.xaml
    /// </summary>
    public partial class AITokensDialog : WizardDialogBase
    {
        public AITokensDialog()
        {
            InitializeComponent();
        }
    }
}
