/*
 * Fix-grammar tab: it reuses AITabControl's commands and layout, sets its own default text, button
 * caption and tooltips, and starts a FixGrammarOperationViewModel.
 */
using QuareFen.Localization.Resources;
using MiraLor.Cloud;

namespace MiraLor.Controls.Dialogs.AIAssistant;

public class AIFixGrammarControl : AITabControl
{
    public AIFixGrammarControl()
    {
        InitializeComponent();

        DefaultInputText = SharedStrings.AIFixGrammarDefaultText;
        StartButtonText = SharedStrings.AIFixGrammarButtonTitle;
        CopyButtonTooltipTitle = SharedStrings.AIAssistantCopyParaphrasedTextTitle;
        CopyButtonTooltipDescription = SharedStrings.AIAssistantCopyFixGrammarTextDescription;
        DiscardButtonTooltipTitle = SharedStrings.AIAssistantDiscardParaphrasedTextTitle;
        DiscardButtonTooltipDescription = SharedStrings.AIAssistantDiscardFixGrammarTextDescription;

        // Grammar fixing takes no mode, so the mode label and toggles are hidden; Hidden still
        // keeps their layout space.
        xModesLabel.Visibility = System.Windows.Visibility.Hidden;
        xModesToggleGrid.Visibility = System.Windows.Visibility.Hidden;
    }

    protected override OperationViewModel CreateOperationViewModel() => new FixGrammarOperationViewModel(VM);
}
