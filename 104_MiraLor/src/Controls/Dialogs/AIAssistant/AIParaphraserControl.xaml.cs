/*
 * Paraphrase tab: on top of AITabControl's shared behaviour it sets its own texts, starts a
 * ParaphraseOperationViewModel, and switches the start button between a paraphrase caption and a
 * rephrase caption.
 */
using QuareFen.Localization.Resources;
using MiraLor.Cloud;
using OfficeSuite.AIAssistant;
using System.Windows.Controls;

namespace MiraLor.Controls.Dialogs.AIAssistant;

public class AIParaphraserControl : AITabControl
{
    protected override OperationViewModel CreateOperationViewModel() => new ParaphraseOperationViewModel(VM);

    public AIParaphraserControl()
    {
        InitializeComponent();

        DefaultInputText = SharedStrings.AIParaphraserDefaultText;
        StartButtonText = SharedStrings.AIParaphraserParaphraseButtonTitle;
        CopyButtonTooltipTitle = SharedStrings.AIAssistantCopyParaphrasedTextTitle;
        CopyButtonTooltipDescription = SharedStrings.AIAssistantCopyParaphrasedTextDescription;
        DiscardButtonTooltipTitle = SharedStrings.AIAssistantDiscardParaphrasedTextTitle;
        DiscardButtonTooltipDescription = SharedStrings.AIAssistantDiscardParaphrasedTextDescription;

        xInputTextBox.TextChanged += XInputTextBox_TextChanged;
    }

    /// <summary>
    /// Runs after a successful run and, through the base OnCancel, after a cancel, so the button
    /// then offers to rephrase.
    /// </summary>
    protected override void OnSuccess()
    {
        base.OnSuccess();
        xStartButton.Content = SharedStrings.AIParaphraserRephraseButtonTitle;
    }

    private void XInputTextBox_TextChanged(object sender, TextChangedEventArgs e)
    {
        // Clearing the input restores the original caption; any other edit leaves the rephrase
        // caption in place.
        if (string.IsNullOrEmpty(xInputTextBox.Text))
        {
            xStartButton.Content = SharedStrings.AIParaphraserParaphraseButtonTitle;
        }
    }
}
