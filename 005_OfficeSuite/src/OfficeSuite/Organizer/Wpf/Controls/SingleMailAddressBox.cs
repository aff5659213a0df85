/*
 * Autocomplete box for a single recipient. Text typed into the template's PART_MailAddressTextBox
 * is forwarded to the autocomplete logic. The box shows Recipient.DisplayName whenever Recipient
 * changes or the template is applied. A chosen item, or the raw text when nothing is chosen, goes
 * through SelectCommand. Escape moves focus to the nearest focusable ancestor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using OfficeSuite.Organizer.Wpf.Converters;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.ViewModels;
using System.Windows.Controls.Primitives;
using OfficeSuite.Organizer.Core.Extensions;

namespace OfficeSuite.Organizer.Wpf.Controls;

public class SingleMailAddressBox : AutoCompleteControl
{
    private TextBox textBox;

    public ICommand SelectCommand
    {
        get => (ICommand)GetValue(SelectCommandProperty);
        set => SetValue(SelectCommandProperty, value);
    }

    public static readonly DependencyProperty SelectCommandProperty =
        DependencyProperty.Register("SelectCommand", typeof(ICommand), typeof(SingleMailAddressBox));

    public static readonly DependencyProperty RecipientProperty =
        DependencyProperty.Register(
            "Recipient", typeof(RecipientViewModel),
            typeof(SingleMailAddressBox), OnRecipientPropertyChanged());

    /// <summary>
    /// Runs on every Recipient change. Before the template is applied, textBox is null, so nothing
    /// happens until OnApplyTemplate repeats the update.
    /// </summary>
    private static PropertyMetadata OnRecipientPropertyChanged()
    {
        return new PropertyMetadata((d, e) =>
         {
             ((SingleMailAddressBox)d).TryUpdateText();
         });
    }

    /// <summary>
    /// Returns true only when both Recipient and the template part exist and the text was written.
    /// </summary>
    private bool TryUpdateText()
    {
        bool result = false;
        if (Recipient is not null && textBox is not null)
        {
            textBox.Text = Recipient.DisplayName;
            result = true;
        }

        return result;
    }

    public RecipientViewModel Recipient
    {
        get => (RecipientViewModel)GetValue(RecipientProperty);
        set => SetValue(RecipientProperty, value);
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        // The template must contain a TextBox with this name.
        textBox = (TextBox)GetTemplateChild("PART_MailAddressTextBox");
        // Setting Text from TryUpdateText also raises TextChanged, so the display name is
        // forwarded to OnTextInput as well.
        textBox.TextChanged += (s, e) => OnTextInput(textBox, textBox.Text);
        TryUpdateText();

        // A null Recipient yields null, not false, so no focus is taken. Only an existing
        // Recipient without changes gets focus.
        if (Recipient?.HasChanges == false)
        {
            textBox?.Focus();
        }

        // Forwards focus from the control itself to the inner text box.
        GotFocus += (o, e) =>
        {
            textBox.Focus();
        };
    }

    protected override bool TrySelectItem(object item)
    {
        bool result = false;
        // When no suggestion is chosen but text was typed, the typed text is wrapped as a new
        // recipient.
        if (item == null && !string.IsNullOrEmpty(textBox.Text))
        {
            item = new RecipientViewModel(textBox.Text);
        }

        // A missing SelectCommand, or one that refuses the item, returns false and leaves the text
        // as typed.
        if (SelectCommand?.CanExecute(item) ?? false)
        {
            SelectCommand.Execute(item);
            // Re-reads Recipient so the box shows its display name after the command ran.
            TryUpdateText();
            result = true;
        }

        return result;
    }


    protected override void OnPreviewKeyDown(KeyEventArgs e)
    {
        base.OnPreviewKeyDown(e);

        // Runs after the base handler, so Escape is handled here only if the base left it
        // unhandled.
        if (!e.Handled && e.Key == Key.Escape)
        {
            var parent = VisualTreeHelper.GetParent(this);
            // Climbs while the parent is an input element that cannot take focus. It stops at the
            // first focusable input element, at a visual that is not an input element, or at the
            // root.
            while (parent != null && parent is IInputElement && !((IInputElement)parent).Focusable)
            {
                parent = VisualTreeHelper.GetParent(parent);
            }

            // A stop at a non-input visual or at the root falls through to clearing keyboard
            // focus.
            if (parent is IInputElement inputElementToReceiveFocus)
            {
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), inputElementToReceiveFocus);
            }
            else
            {
                Keyboard.ClearFocus();
            }

            e.Handled = true;
        }
    }
}
