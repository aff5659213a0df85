/*
 * Binds ribbon and toolbar controls to HTML editor formatting commands through the
 * HtmlEditorCommand attached property. Setting or replacing that property runs
 * OnHtmlEditorCommandChanged, which picks an attach routine by control type and command type. Each
 * routine unhooks the handlers stored for the old command and wires new ones in both directions:
 * control input goes into the command, and command state changes go back into the control. The
 * created delegates are kept in private attached properties on the same control, because a lambda
 * can only be unsubscribed by the exact instance that was added. Removing the command (a null new
 * value) clears the stored state handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using OfficeSuite.Controls.Wpf.FontControls;
using OfficeSuite.Mail.Cef;
using OfficeSuite.Mail.Cef.Commands;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.RichTextBoxUI.ColorPickers;
using Telerik.Windows.Documents.Layout;

namespace OfficeSuite.Calendar.Wpf.Controls.MailEditor
{
    public class MailEditorUI
    {
        private const string fontSizeFormat = "{0:0}";
        private const int minFontSize = 1;
        private const int maxFontSize = 1638;
        /// <summary>
        /// The public attached property that drives all the wiring; its change callback does the
        /// attach and detach work.
        /// </summary>
        public static readonly DependencyProperty HtmlEditorCommandProperty = DependencyProperty.RegisterAttached("HtmlEditorCommand", typeof(CommandBase),
            typeof(MailEditorUI), new PropertyMetadata(OnHtmlEditorCommandChanged));
        /// <summary>
        /// Holds the FormattingColorPickerEventHandlerCollection for a color picker, so its four
        /// control event handlers can be unsubscribed later.
        /// </summary>
        private static readonly DependencyProperty ControlStateChangedInternallyHandlerProperty =
          DependencyProperty.RegisterAttached("ControlStateChangedInternallyHandler", typeof(object),
              typeof(MailEditorUI), null);
        /// <summary>
        /// Holds the command-to-control delegate subscribed to the command's state event (toggle,
        /// font size, font family or color); it is read back on detach to unsubscribe it.
        /// </summary>
        private static readonly DependencyProperty CommandStateChangedHandlerProperty =
           DependencyProperty.RegisterAttached("CommandStateChangedHandler", typeof(object),
               typeof(MailEditorUI), null);
        /// <summary>
        /// Holds control-side handlers: a List&lt;object&gt; for the font size combo, and a single
        /// EventHandler for the font family combo.
        /// </summary>
        private static readonly DependencyProperty ControlStateChangedHandlerProperty =
         DependencyProperty.RegisterAttached("ControlStateChangedHandler", typeof(object),
             typeof(MailEditorUI), null);

        public static void SetHtmlEditorCommand(UIElement element, CommandBase value)
        {
            element.SetValue(HtmlEditorCommandProperty, value);
        }

        public static CommandBase GetHtmlEditorCommand(UIElement element)
        {
            return (CommandBase)element.GetValue(HtmlEditorCommandProperty);
        }

        private static object GetControlStateChangedInternallyHandler(DependencyObject obj)
        {
            return obj.GetValue(ControlStateChangedInternallyHandlerProperty);
        }

        private static void SetControlStateChangedInternallyHandler(DependencyObject obj, object value)
        {
            obj.SetValue(ControlStateChangedInternallyHandlerProperty, value);
        }

        /// <summary>
        /// Each check runs for both attach and detach, because it fires when either the old or the
        /// new value has the matching command type; a control paired with an unrelated command type
        /// gets no wiring at all.
        /// </summary>
        private static void OnHtmlEditorCommandChanged(DependencyObject obj, DependencyPropertyChangedEventArgs eventArgs)
        {
            if (obj is ToggleButton)
            {
                if (eventArgs.NewValue is ToggleCommandBase || eventArgs.OldValue is ToggleCommandBase)
                {
                    AttachToggleButtonToToggleCommand(obj as ToggleButton, eventArgs.OldValue as ToggleCommandBase, eventArgs.NewValue as ToggleCommandBase);
                }
            }

            if (obj is RadSplitButton)
            {
                if (eventArgs.NewValue is ToggleCommandBase || eventArgs.OldValue is ToggleCommandBase)
                {
                    AttachSplitButtonToToggleCommand(obj as RadSplitButton, eventArgs.OldValue as ToggleCommandBase, eventArgs.NewValue as ToggleCommandBase);
                }
            }

            if (obj is FontSizeComboBox)
            {
                if (eventArgs.NewValue is ChangeFontSizeCommand || eventArgs.OldValue is ChangeFontSizeCommand)
                {
                    AttachFontSizeComboBoxToCommand(obj as FontSizeComboBox, eventArgs.OldValue as ChangeFontSizeCommand, eventArgs.NewValue as ChangeFontSizeCommand);
                }
            }

            if (obj is MiraLor.RadRibbonFontComboBox)
            {
                if (eventArgs.NewValue is ChangeFontFamilyCommand || eventArgs.OldValue is ChangeFontFamilyCommand)
                {
                    AttachFontFamilyComboBoxToCommand(obj as MiraLor.RadRibbonFontComboBox, eventArgs.OldValue as ChangeFontFamilyCommand,
                        eventArgs.NewValue as ChangeFontFamilyCommand);
                }
            }

            if (obj is RadColorPicker)
            {
                if (eventArgs.NewValue is ChangeColorCommandBase || eventArgs.OldValue is ChangeColorCommandBase)
                {
                    AttachRadColorPickerEvents(obj as RadColorPicker, eventArgs.OldValue as ChangeColorCommandBase, eventArgs.NewValue as ChangeColorCommandBase);
                }
            }

            // Only the command state handler is cleared here; the other stored handlers stay on
            // the control.
            if (eventArgs.OldValue != null && eventArgs.NewValue == null)
            {
                // Clear attached properties.
                ClearAttachedProperties(obj);
            }
        }

        private static void AttachSplitButtonToToggleCommand(RadSplitButton radSplitButton, ToggleCommandBase oldCommand, ToggleCommandBase newCommand)
        {
            // The button's Command is replaced first, so it executes the new command (or none)
            // regardless of the unhooking below.
            radSplitButton.Command = newCommand;
            if (oldCommand != null)
            {
                EventHandler<PropertyChangedEventArgs<bool>> handler = GetToggleButtonHandler<bool>(radSplitButton);
                if (handler != null)
                {
                    oldCommand.ToggleStateChanged -= handler;
                }
                // This is a static handler, so it can be removed without any stored instance.
                radSplitButton.DropDownOpened -= RadSplitButton_DropDownOpened;
            }

            if (newCommand != null)
            {
                EventHandler<PropertyChangedEventArgs<bool>> commandStateChanged = (s, e) =>
                {
                    radSplitButton.IsChecked = e.NewValue;
                };
                SetCommandStateChangedHandler(radSplitButton, commandStateChanged);
                radSplitButton.DropDownOpened += RadSplitButton_DropDownOpened;

                // Invoked once immediately with the command's current arguments, so IsChecked
                // matches the command state before any change event arrives.
                commandStateChanged(newCommand, newCommand.GetEventArgs());
                newCommand.ToggleStateChanged += commandStateChanged;
            }
        }

        /// <summary>
        /// Moves keyboard focus to the first RadRibbonToggleButton among the visual children of the
        /// drop-down content. Nothing happens if the content is not a DependencyObject or holds no
        /// such button.
        /// </summary>
        private static void RadSplitButton_DropDownOpened(object sender, RoutedEventArgs e)
        {
            if ((sender as RadSplitButton).DropDownContent is DependencyObject ddContent)
            {
                ddContent.FindVisualChildren<RadRibbonToggleButton>().FirstOrDefault()?.Focus();
            }
        }

        private static void ClearAttachedProperties(DependencyObject obj)
        {
            obj.ClearValue(CommandStateChangedHandlerProperty);
        }

        private static object GetCommandStateChangedHandler(DependencyObject obj)
        {
            return obj.GetValue(CommandStateChangedHandlerProperty);
        }

        private static void SetCommandStateChangedHandler(DependencyObject obj, object value)
        {
            obj.SetValue(CommandStateChangedHandlerProperty, value);
        }

        private static object GetControlStateChangedHandler(DependencyObject obj)
        {
            return obj.GetValue(ControlStateChangedHandlerProperty);
        }

        private static void SetControlStateChangedHandler(DependencyObject obj, object value)
        {
            obj.SetValue(ControlStateChangedHandlerProperty, value);
        }

        /// <summary>
        /// Follows the split-button pattern without drop-down handling: swap Command, unsubscribe
        /// the stored toggle handler from the old command, then store, run once and subscribe a
        /// fresh handler that copies the command's toggle state into IsChecked.
        /// </summary>
        private static void AttachToggleButtonToToggleCommand(ToggleButton toggleButton, ToggleCommandBase oldCommand, ToggleCommandBase newCommand)
        {
            toggleButton.Command = newCommand;
            if (oldCommand != null)
            {
                EventHandler<PropertyChangedEventArgs<bool>> handler = GetToggleButtonHandler<bool>(toggleButton);
                if (handler != null)
                {
                    oldCommand.ToggleStateChanged -= handler;
                }
            }

            if (newCommand != null)
            {
                EventHandler<PropertyChangedEventArgs<bool>> commandStateChanged = (s, e) =>
                {
                    toggleButton.IsChecked = e.NewValue;
                };

                SetCommandStateChangedHandler(toggleButton, commandStateChanged);
                commandStateChanged(newCommand, newCommand.GetEventArgs());
                newCommand.ToggleStateChanged += commandStateChanged;
            }
        }

        /// <summary>
        /// Unlike the other routines, this does not set the combo's Command; the combo drives the
        /// command only through the handlers created here.
        /// </summary>
        private static void AttachFontSizeComboBoxToCommand(FontSizeComboBox comboBox, ChangeFontSizeCommand oldCommand, ChangeFontSizeCommand newCommand)
        {
            if (oldCommand != null)
            {
                EventHandler<PropertyChangedEventArgs<float>> commandHandler = GetToggleButtonHandler<float>(comboBox);
                if (commandHandler != null)
                {
                    oldCommand.FontSizeChanged -= commandHandler;
                }

                // The stored list mixes EventArgs handlers with the float state handler. Each
                // EventArgs handler is removed from both combo events; for the event it was never
                // added to, this has no effect, since removing an absent delegate does nothing.
                if (GetControlStateChangedHandler(comboBox) is List<object> list)
                {
                    foreach (var o in list)
                    {
                        if (o is EventHandler comboBoxClosedHandler) { comboBox.DropDownClosed -= comboBoxClosedHandler; }

                        if (o is EventHandler<EventArgs> fontSizeComboBoxChanged) { comboBox.SelectionCommited -= fontSizeComboBoxChanged; comboBox.SelectedFontSizeChanged -= fontSizeComboBoxChanged; }
                    }
                }
            }

            if (newCommand != null)
            {
                List<object> eventCollection = new List<object>();
                // A committed selection is applied between two SaveUndoStep calls so the size
                // change forms its own undo step. Focus returns to the editor even when no size is
                // selected.
                EventHandler<EventArgs> selectedItemChangedHandler = (s, e) =>
                {
                    if (comboBox.SelectedFontSize.HasValue)
                    {
                        newCommand.AssociatedHtmlEditor.SaveUndoStep();
                        newCommand.Execute(comboBox.SelectedFontSize.Value);
                        newCommand.AssociatedHtmlEditor.SaveUndoStep();
                    }

                    // Runs whether or not a size was applied.
                    newCommand.AssociatedHtmlEditor.SetFocus();
                };

                eventCollection.Add(selectedItemChangedHandler);
                comboBox.SelectionCommited += selectedItemChangedHandler;

                // Live size changes execute the command without undo steps or refocusing.
                EventHandler<EventArgs> selectedFontSizeChangedHandler = (s, e) =>
                {
                    if (comboBox.SelectedFontSize.HasValue)
                    {
                        newCommand.Execute(comboBox.SelectedFontSize.Value);
                    }
                };

                eventCollection.Add(selectedFontSizeChangedHandler);
                comboBox.SelectedFontSizeChanged += selectedFontSizeChangedHandler;

                // Reflects the editor's size in the combo unless the user is typing in it, so an
                // edit in progress is not overwritten. The combo's change handler is detached
                // around the write so this update does not execute the command back at the editor.
                EventHandler<PropertyChangedEventArgs<float>> fontSizeChanged = (s, e) =>
                {
                    if (!comboBox.IsKeyboardFocusWithin)
                    {
                        comboBox.SelectedFontSizeChanged -= selectedFontSizeChangedHandler;
                        comboBox.SelectedFontSize = e.NewValue;
                        comboBox.SelectedFontSizeChanged += selectedFontSizeChangedHandler;
                    }
                };

                // Seeds the combo with 12 (the new value in these args) at attach time, as long as
                // it has no keyboard focus.
                fontSizeChanged(newCommand, new PropertyChangedEventArgs<float>(0f, 12f));
                newCommand.FontSizeChanged += fontSizeChanged;
                SetCommandStateChangedHandler(comboBox, fontSizeChanged);
                eventCollection.Add(fontSizeChanged);

                // The list is stored so a later detach can find each handler. The state handler is
                // also kept in the command state slot, where GetToggleButtonHandler reads it.
                SetControlStateChangedHandler(comboBox, eventCollection);
            }
        }

        private static void FontSizeComboBoxOnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            RadComboBox comboBox = sender as RadComboBox;
            var command = comboBox?.Command as ChangeFontSizeCommand;
            if (e.Key == Key.Escape)
            {
                SetText(comboBox, (float)comboBox.Tag);
                if (comboBox.IsDropDownOpen)
                {
                    comboBox.IsDropDownOpen = false;
                }
                Application.Current.Dispatcher.Invoke(() => command?.AssociatedHtmlEditor.SetFocus());

                e.Handled = true;
            }
            else if (e.Key == Key.Return)
            {
                if (comboBox.IsDropDownOpen)
                {
                    comboBox.IsDropDownOpen = false;
                    return;
                }

                Application.Current.Dispatcher.Invoke(() => command?.AssociatedHtmlEditor.SetFocus());
                e.Handled = true;
            }
        }

        private static void CommitChange(RadComboBox comboBox)
        {
            if (float.TryParse(comboBox.Text, out float value))
            {
                value = value.Clamp(minFontSize, maxFontSize);
                comboBox.Tag = value;
                SetText(comboBox, value);
                comboBox.Command?.Execute(comboBox.Text);
            }
            else
            {
                // font is invalid or null set text to last value.
                SetText(comboBox, (float)comboBox.Tag);
            }
        }

        private static void combo_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            RadComboBox comboBox = sender as RadComboBox;
            if (comboBox != null && !comboBox.IsKeyboardFocusWithin && !comboBox.IsDropDownOpen)
            {
                CommitChange(comboBox);
            }
        }

        private static void SetText(RadComboBox comboBox, float value)
        {
            comboBox.Text = string.Format(fontSizeFormat, value);
        }

        private static void AttachFontFamilyComboBoxToCommand(MiraLor.RadRibbonFontComboBox radComboBox, ChangeFontFamilyCommand oldCommand, ChangeFontFamilyCommand newCommand)
        {
            radComboBox.Command = newCommand;
            if (oldCommand != null)
            {
                EventHandler<PropertyChangedEventArgs<FontFamily>> commandHandler = GetToggleButtonHandler<FontFamily>(radComboBox);
                if (commandHandler != null)
                {
                    oldCommand.FontFamilyChanged -= commandHandler;
                }

                // The font family combo stores a single EventHandler rather than a list.
                if (GetControlStateChangedHandler(radComboBox) is EventHandler radComboBoxClosedHandler)
                {
                    radComboBox.DropDownClosed -= radComboBoxClosedHandler;
                }

                radComboBox.ExternalRestoreFocusEvent -= RadComboBoxOnExternalRestoreFocusEvent;
            }

            if (newCommand != null)
            {
                // Does nothing while the combo has no items. Lists of RadComboBoxItem are matched
                // by each item's string Tag against the font's Source, case-sensitively. Other
                // item lists are matched case-insensitively against registered fonts, so Source
                // "arial" selects a registered "Arial". The Command is cleared around each
                // programmatic change, so the combo holds no command while the selection is
                // rewritten.
                EventHandler<PropertyChangedEventArgs<FontFamily>> fontFamilyChanged = (s, e) =>
                {
                    if (radComboBox.Items.Count > 0)
                    {
                        if (radComboBox.Items[0] is RadComboBoxItem)
                        {
                            // A null font empties the combo's text.
                            if (e.NewValue == null)
                            {
                                radComboBox.Command = null;
                                radComboBox.Text = string.Empty;
                                radComboBox.Command = newCommand;

                                return;
                            }

                            foreach (RadComboBoxItem item in radComboBox.Items)
                            {
                                if (item.Tag as string == e.NewValue.Source)
                                {
                                    radComboBox.Command = null;
                                    radComboBox.SelectedItem = item;
                                    radComboBox.Command = newCommand;

                                    return;
                                }
                            }
                        }
                        else
                        {
                            if (e.NewValue == null)
                            {
                                radComboBox.Command = null;
                                radComboBox.Text = string.Empty;
                                radComboBox.Command = newCommand;

                                return;
                            }

                            radComboBox.Command = null;
                            radComboBox.SelectedValue = FontManager.GetRegisteredFonts().FirstOrDefault(font =>
                                font.Source.ToLower() == e.NewValue.Source.ToLower());

                            radComboBox.Tag = radComboBox.SelectedValue;

                            // No registered font matched, so the raw Source name is used as text,
                            // tag and selected name instead of leaving the combo blank.
                            if (radComboBox.SelectedValue == null)
                            {
                                radComboBox.Text = e.NewValue.Source;
                                radComboBox.Tag = e.NewValue.Source;
                                radComboBox.SelectedFontName = e.NewValue.Source;
                            }

                            radComboBox.Command = newCommand;
                        }
                    }
                };

                // Queued on the editor's dispatcher rather than run inline, so the combo is seeded
                // with Arial after the current dispatcher work completes. The null old value is
                // never read by the handler.
                newCommand.AssociatedHtmlEditor.Dispatcher.BeginInvoke(new Action(() => fontFamilyChanged(newCommand, new PropertyChangedEventArgs<FontFamily>(null, new FontFamily("Arial")))));
                SetCommandStateChangedHandler(radComboBox, fontFamilyChanged);
                newCommand.FontFamilyChanged += fontFamilyChanged;

                EventHandler comboBoxClosedHandler = (s, e) => newCommand.AssociatedHtmlEditor.SetFocus();
                SetControlStateChangedHandler(radComboBox, comboBoxClosedHandler);
                radComboBox.DropDownClosed += comboBoxClosedHandler;
                radComboBox.ExternalRestoreFocusEvent += RadComboBoxOnExternalRestoreFocusEvent;
            }
        }

        /// <summary>
        /// Returns focus to the editor when the combo raises ExternalRestoreFocusEvent, using the
        /// command currently set on the combo. Nothing happens if that command is not a
        /// ChangeFontFamilyCommand.
        /// </summary>
        private static void RadComboBoxOnExternalRestoreFocusEvent(object sender)
        {
            if ((sender as MiraLor.RadRibbonFontComboBox)?.Command is ChangeFontFamilyCommand command)
            {
                command.AssociatedHtmlEditor.SetFocus();
            }
        }

        /// <summary>
        /// Color pickers keep their command only in the attached property, not in a Command
        /// property. Their four control handlers are grouped in a
        /// FormattingColorPickerEventHandlerCollection so detach can remove each one.
        /// </summary>
        private static void AttachRadColorPickerEvents(RadColorPicker colorPicker, ChangeColorCommandBase oldCommand, ChangeColorCommandBase newCommand)
        {
            if (oldCommand != null)
            {
                oldCommand.ColorChanged -= (EventHandler<PropertyChangedEventArgs<Color>>)GetCommandStateChangedHandler(colorPicker);

                FormattingColorPickerEventHandlerCollection handlerCollection =
                    (FormattingColorPickerEventHandlerCollection)GetControlStateChangedInternallyHandler(colorPicker);
                colorPicker.SelectedColorChanged -= handlerCollection.SelectedColorChangedHandler;
                colorPicker.Click -= handlerCollection.ClickHandler;
                colorPicker.DropDownOpened -= handlerCollection.DropDownOpenedHandler;
                colorPicker.DropDownClosed -= handlerCollection.DropDownClosedHandler;
            }

            if (newCommand != null)
            {
                // Shared by selection and click: applies the picker's current SelectedColor only
                // when the command can execute.
                Action applyAction = () =>
                {
                    if (newCommand.CanExecute(null))
                    {
                        newCommand.Execute(colorPicker.SelectedColor);
                    }
                };

                // Keeps a FormattingColorPicker's ActiveColor in step with the chosen color before
                // applying it.
                EventHandler selectedColorChangedHandler = (s, e) =>
                {
                    if (colorPicker is FormattingColorPicker formattingColorPicker)
                    {
                        formattingColorPicker.ActiveColor = colorPicker.SelectedColor;
                    }

                    applyAction();
                };

                // A click re-applies the current color and then refocuses the editor.
                RoutedEventHandler applyHandler = (s, e) =>
                {
                    applyAction();
                    newCommand.AssociatedHtmlEditor.SetFocus();
                };

                colorPicker.SelectedColorChanged += selectedColorChangedHandler;
                colorPicker.Click += applyHandler;

                // On opening, the picker's selection is reset to the editor's current fore color
                // or highlight color, with the selection handler detached, so showing the current
                // color does not execute the command. Other command types leave the selection as
                // is.
                RadRoutedEventHandler dropDownOpenHandler = (s, e) =>
                {
                    colorPicker.SelectedColorChanged -= selectedColorChangedHandler;

                    OfficeSuite.Mail.Cef.HtmlEditor editor = newCommand.AssociatedHtmlEditor;

                    if (newCommand is ChangeForeColorCommand)
                    {
                        colorPicker.SelectedColor = editor.EditorStyle.ForeColor;
                    }
                    else if (newCommand is ChangeHighlightColorCommand)
                    {
                        colorPicker.SelectedColor = editor.EditorStyle.HighlightColor;
                    }

                    colorPicker.SelectedColorChanged += selectedColorChangedHandler;
                };

                // Closing the drop-down returns focus to the editor, whatever was chosen.
                RadRoutedEventHandler dropDownClosedHandler = (s, e) => newCommand.AssociatedHtmlEditor.SetFocus();

                colorPicker.DropDownOpened += dropDownOpenHandler;
                colorPicker.DropDownClosed += dropDownClosedHandler;

                FormattingColorPickerEventHandlerCollection eventHandlerCollection = new FormattingColorPickerEventHandlerCollection();
                eventHandlerCollection.SelectedColorChangedHandler = selectedColorChangedHandler;
                eventHandlerCollection.ClickHandler = applyHandler;
                eventHandlerCollection.DropDownOpenedHandler = dropDownOpenHandler;
                eventHandlerCollection.DropDownClosedHandler = dropDownClosedHandler;

                SetControlStateChangedInternallyHandler(colorPicker, eventHandlerCollection);

                // Called once at attach, so the picker's IsEnabled reflects CanExecute(null) at
                // that moment.
                EventHandler commandCanExecuteChanged = (s, a) =>
                {
                    colorPicker.IsEnabled = newCommand.CanExecute(null);
                };

                // Copies the command's color into ActiveColor and SelectedColor. The selection
                // handler is detached during the write so the update is not sent back as a new
                // command execution.
                EventHandler<PropertyChangedEventArgs<Color>> commandStateChanged = (sender, e) =>
                {
                    if (colorPicker is FormattingColorPicker formattingColorPicker)
                    {
                        formattingColorPicker.ActiveColor = e.NewValue;
                    }

                    if (colorPicker != null)
                    {
                        colorPicker.SelectedColorChanged -= selectedColorChangedHandler;
                        colorPicker.SelectedColor = e.NewValue;
                        colorPicker.SelectedColorChanged += selectedColorChangedHandler;
                    }
                };

                newCommand.ColorChanged += commandStateChanged;
                SetCommandStateChangedHandler(colorPicker, commandStateChanged);

                commandCanExecuteChanged(newCommand, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Reads the stored command state handler, typed for the command's event argument. It
        /// returns null when none is stored or when the stored one has another argument type, as
        /// when asking for bool on a font size combo.
        /// </summary>
        private static EventHandler<PropertyChangedEventArgs<T>> GetToggleButtonHandler<T>(DependencyObject toggleButton)
        {
            return GetCommandStateChangedHandler(toggleButton) as EventHandler<PropertyChangedEventArgs<T>>;
        }

        /// <summary>
        /// Holds the exact delegate instances added to a color picker, read back when its command
        /// is replaced.
        /// </summary>
        private class FormattingColorPickerEventHandlerCollection
        {
            public EventHandler SelectedColorChangedHandler { get; set; }
            public RoutedEventHandler ClickHandler { get; set; }
            public RadRoutedEventHandler DropDownOpenedHandler { get; set; }
            public RadRoutedEventHandler DropDownClosedHandler { get; set; }
        }
    }
}
