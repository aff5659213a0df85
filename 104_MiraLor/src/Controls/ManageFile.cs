/*
 * Declares a templated prompt control exposing an operation name, a validation message, text, a
 * busy flag and an extension as dependency properties, and wires the template's PART_PromptTextBox
 * so typing flows into Text. The flow runs one way, from the text box into Text; setting Text does
 * not update the box. On the first text change the box is focused and its whole content selected,
 * unless HighlightTextOnFirstSet is false.
 */
using System.Windows;
using System.Windows.Controls;

#nullable disable
namespace MiraLor.Controls;

[TemplatePart(Name = "PART_PromptTextBox", Type = typeof (TextBox))]
public class ManageFile : Control
{
    public static readonly DependencyProperty OperationNameProperty = DependencyProperty.Register(nameof (OperationName), typeof (string), typeof (ManageFile));
    public static readonly DependencyProperty InvalidMessageProperty = DependencyProperty.Register(nameof (InvalidMessage), typeof (string), typeof (ManageFile));
    public static readonly DependencyProperty TextProperty = DependencyProperty.Register(nameof (Text), typeof (string), typeof (ManageFile));
    public static readonly DependencyProperty IsBusyProperty = DependencyProperty.Register(nameof (IsBusy), typeof (bool), typeof (ManageFile));
    public static readonly DependencyProperty FileExtensionProperty = DependencyProperty.Register(nameof (FileExtension), typeof (string), typeof (ManageFile));
    /// <summary>
    /// Defaults to true, so the first-change highlight is on unless turned off; the other
    /// properties here start at null or false.
    /// </summary>
    public static readonly DependencyProperty HighlightTextOnFirstSetProperty = DependencyProperty.Register(nameof (HighlightTextOnFirstSet), typeof (bool), typeof (ManageFile), new PropertyMetadata(true));
    private TextBox promptTextBox;
    /// <summary>
    /// Latches after the first highlight so later changes, such as each keystroke, do not select
    /// everything again; nothing resets it.
    /// </summary>
    private bool isHighlighted;

    public string FileExtension
    {
        get => (string) this.GetValue(ManageFile.FileExtensionProperty);
        set => this.SetValue(ManageFile.FileExtensionProperty, value);
    }

    public string OperationName
    {
        get => (string) this.GetValue(ManageFile.OperationNameProperty);
        set => this.SetValue(ManageFile.OperationNameProperty, value);
    }

    public string InvalidMessage
    {
        get => (string) this.GetValue(ManageFile.InvalidMessageProperty);
        set => this.SetValue(ManageFile.InvalidMessageProperty, value);
    }

    public string Text
    {
        get => (string) this.GetValue(ManageFile.TextProperty);
        set => this.SetValue(ManageFile.TextProperty, value);
    }

    public bool IsBusy
    {
        get => (bool) this.GetValue(ManageFile.IsBusyProperty);
        set => this.SetValue(ManageFile.IsBusyProperty, value);
    }

    public bool HighlightTextOnFirstSet
    {
        get => (bool) this.GetValue(ManageFile.HighlightTextOnFirstSetProperty);
        set => this.SetValue(ManageFile.HighlightTextOnFirstSetProperty, value);
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        this.promptTextBox = (TextBox) this.GetTemplateChild("PART_PromptTextBox");
        this.promptTextBox.TextChanged += new TextChangedEventHandler(this.PromptTextBox_TextChanged);
    }

    private void PromptTextBox_TextChanged(object sender, TextChangedEventArgs e)
    {
        // Copies on every change, including the first, so Text already matches the box before any
        // highlighting.
        this.Text = this.promptTextBox.Text;
        if (!this.HighlightTextOnFirstSet || this.isHighlighted)
            return;
        // Focus comes before SelectAll so the selection is shown and the next keystroke replaces
        // the whole text.
        this.promptTextBox.Focus();
        this.promptTextBox.SelectAll();
        this.isHighlighted = true;
    }
}
