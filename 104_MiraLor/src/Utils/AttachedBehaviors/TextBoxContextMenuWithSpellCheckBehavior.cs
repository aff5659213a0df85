/*
 * Replaces a spell-checking TextBox's context menu with one built fresh each time it opens.
 * Setting IsEnabled hooks right-click, Loaded and Unloaded. Loaded and Unloaded attach and remove
 * a ContextMenuOpening handler on the template's PART_ContentHost ScrollViewer. Right-click first
 * moves the caret to the clicked character, and the menu then lists spelling suggestions for the
 * word at the caret, followed by Cut, Copy and Paste.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace MiraLor.Utils.AttachedBehaviors;

public class TextBoxContextMenuWithSpellCheckBehavior
{
    public static readonly DependencyProperty IsEnabledProperty =
        DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(TextBoxContextMenuWithSpellCheckBehavior),
            new PropertyMetadata(false, OnIsEnabledChanged));

    public static bool GetIsEnabled(DependencyObject obj)
    {
        return (bool)obj.GetValue(IsEnabledProperty);
    }

    public static void SetIsEnabled(DependencyObject obj, bool value)
    {
        obj.SetValue(IsEnabledProperty, value);
    }

    private static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not TextBox textBox) return;
        if (e.NewValue is bool isEnabled)
        {
            // Spell checking must already be on when IsEnabled becomes true; turning it on later
            // hooks nothing. The else branch also runs when the handlers were never added, and
            // removing a delegate that was never added does nothing.
            if (isEnabled && textBox.SpellCheck.IsEnabled)
            {
                textBox.Loaded += TextBox_Loaded;
                textBox.Unloaded += TextBox_Unloaded;
                textBox.PreviewMouseRightButtonDown += TextBox_PreviewMouseRightButtonDown;
            }
            else
            {
                textBox.Loaded -= TextBox_Loaded;
                textBox.Unloaded -= TextBox_Unloaded;
                textBox.PreviewMouseRightButtonDown -= TextBox_PreviewMouseRightButtonDown;
            }
        }
    }

    private static void TextBox_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
    {
        if (sender is not TextBox textBox)
            return;

        // With snapToText true, a point outside the text gives the nearest character index. A
        // right-click inside the current selection keeps that selection for Cut and Copy; a click
        // elsewhere collapses the selection to the clicked index, so the spelling lookup uses the
        // clicked word.
        var charIndex = textBox.GetCharacterIndexFromPoint(e.GetPosition(textBox), true);
        if (!charIndex.IsBetween(textBox.SelectionStart, (textBox.SelectionStart + textBox.SelectionLength)))
        {
            textBox.Select(charIndex, 0);
        }
    }

    private static void TextBox_Unloaded(object sender, RoutedEventArgs e)
    {
        if (sender is not TextBox textBox)
            return;

        var scrollViewer = textBox.FindChildByName<ScrollViewer>("PART_ContentHost");
        if (scrollViewer != null)
        {
            scrollViewer.ContextMenuOpening -= ContextMenu_ContextMenuOpening;
        }
    }

    private static void TextBox_Loaded(object sender, RoutedEventArgs e)
    {
        if (sender is not TextBox textBox)
            return;

        var scrollViewer = textBox.FindChildByName<ScrollViewer>("PART_ContentHost");
        scrollViewer.ContextMenuOpening += ContextMenu_ContextMenuOpening;
    }

    private static void ContextMenu_ContextMenuOpening(object sender, ContextMenuEventArgs e)
    {
        if (sender is not ScrollViewer scrollViewer)
            return;

        var textBox = global::DependencyObjectExtensions.FindParent<TextBox>(scrollViewer, false);

        if (textBox == null)
            return;

        // The menu is rebuilt on every opening, so its suggestions always match the caret at that
        // moment.
        textBox.ContextMenu = CreateSpellCheckContextMenu(textBox);
    }

    private static ContextMenu CreateSpellCheckContextMenu(TextBox textBox)
    {
        var menu = new ContextMenu();
        // Tracks the next insert position. Example: with two suggestions they take positions 0 and
        // 1, followed by a separator at 2, Ignore All at 3, a separator at 4, then Cut, Copy and
        // Paste at 5 to 7. With no spelling error at the caret, Cut, Copy and Paste take 0 to 2.
        var itemIndex = 0;

        var caretIndex = textBox.CaretIndex;
        // Returns null when the caret is not on a misspelled word, so only the editing commands
        // are shown.
        var spellingError = textBox.GetSpellingError(caretIndex);
        if (spellingError != null)
        {
            if (spellingError.Suggestions.Any())
            {
                foreach (var suggestion in spellingError.Suggestions)
                {
                    var menuItem = new MenuItem();
                    menuItem.Header = suggestion;
                    menuItem.FontWeight = FontWeights.Bold;
                    menuItem.Command = EditingCommands.CorrectSpellingError;
                    menuItem.CommandParameter = suggestion;
                    // The target is set explicitly so the command goes to the text box and not to
                    // whichever element has focus while the menu is open. The suggestion passed as
                    // the parameter replaces the misspelled word.
                    menuItem.CommandTarget = textBox;

                    menu.Items.Insert(itemIndex, menuItem);

                    itemIndex++;
                }
            }
            else
            {
                var menuItem = new MenuItem();
                // Shown disabled, so the section still appears when the speller has no
                // alternatives.
                menuItem.Header = QuareFen.Localization.Resources.SharedStrings.NoSuggestionsSpellCheckMenuItem;
                menuItem.IsEnabled = false;
                menu.Items.Insert(itemIndex, menuItem);

                itemIndex++;
            }

            menu.Items.Insert(itemIndex, new QuareFen.Wpf.Controls.MenuItems.SeparatorMenuItem());
            itemIndex++;

            var menuItemIgnoreAll = new MenuItem();
            menuItemIgnoreAll.Header = QuareFen.Localization.Resources.SharedStrings.IgnoreAllSpellCheckMenuItem;
            menuItemIgnoreAll.Command = EditingCommands.IgnoreSpellingError;
            menuItemIgnoreAll.CommandTarget = textBox;

            menu.Items.Insert(itemIndex, menuItemIgnoreAll);

            itemIndex++;

            menu.Items.Insert(itemIndex, new QuareFen.Wpf.Controls.MenuItems.SeparatorMenuItem());
            itemIndex++;
        }

        // Cut, Copy and Paste have no CommandTarget, so they route to the focused element.
        // InputGestureText only shows the shortcut and binds no keys.
        menu.Items.Insert(itemIndex, CreateMenuItem(
            QuareFen.Localization.Resources.SharedStrings.miCut,
            "Ctrl+X",
            ApplicationCommands.Cut,
            "Cut"
        ));
        itemIndex++;
        menu.Items.Insert(itemIndex, CreateMenuItem(
            QuareFen.Localization.Resources.SharedStrings.miCopy,
            "Ctrl+C",
            ApplicationCommands.Copy,
            "Copy"
        ));
        itemIndex++;
        menu.Items.Insert(itemIndex, CreateMenuItem(
            QuareFen.Localization.Resources.SharedStrings.miPaste,
            "Ctrl+V",
            ApplicationCommands.Paste,
            "Paste"
        ));

        return menu;
    }

    private static MenuItem CreateMenuItem(string header, string? inputGestureText, ICommand command, string iconName)
    {
        var menuItem = new MenuItem();
        menuItem.Header = header;
        menuItem.InputGestureText = inputGestureText;
        menuItem.Command = command;

        // The icon is loaded by name with a png extension. Stretch.None keeps it at its native
        // size rather than scaling it to the menu row.
        menuItem.Icon = new Image
        {
            Source = QuareFen.Wpf.ResourceResolution.DpiAwareImageTools.LoadImage(iconName, "png"),
            Stretch = System.Windows.Media.Stretch.None
        };

        return menuItem;
    }
}
