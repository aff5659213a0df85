/*
 * Code-behind for a wizard-style dialog that implements IDialogWindow. Its constructor only loads
 * the XAML-defined layout.
 */
using System.Windows;
using System.Windows.Controls;
using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.WindowsStore.AIAssistant
{
    /// <summary>
    /// Interaction logic for MicrosoftStoreAITokensDialog.xaml
    /// </summary>
    public partial class MicrosoftStoreAITokensDialog : MiraLor.Controls.Dialogs.WizardDialogBase, IDialogWindow
    {
        public MicrosoftStoreAITokensDialog()
        {
            InitializeComponent();
        }
    }
}
