/*
 * Code-behind for the Store tip-of-the-day wizard dialog, which only loads its XAML over
 * WizardDialogBase.
 */
namespace MiraLor.WindowsStore.TipsOfTheDay;

using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.Trial;
using MiraLor.Controls.Dialogs.TransitionArguments;
using MiraLor.Controls.Dialogs.Winback;

public partial class MicrosoftStoreTipOfTheDayDialog : WizardDialogBase
{
    public MicrosoftStoreTipOfTheDayDialog()
    {
        this.InitializeComponent();
    }
}
