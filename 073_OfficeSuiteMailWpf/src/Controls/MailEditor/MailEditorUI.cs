/*
 * Binds ribbon controls (toggle buttons, split buttons, font size and font family combo boxes,
 * color pickers) to HTML editor commands through one attached property. Setting that property runs
 * a change callback, which picks a wiring routine from the control's type and the type of the old
 * or new command. Each routine unhooks the old command, then hooks up the new one. State moves
 * both ways: command events push values into the control, control events execute the command, and
 * several handlers give focus back to the command's associated editor. The delegates made for a
 * control are stored in private attached properties on that same control, so a later change can
 * unsubscribe exactly those instances.
 */
namespace OfficeSuite.Mail.Wpf.Controls.MailEditor
{
    using OfficeSuite.Organizer.Wpf.Extensions;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media;
    using Telerik.Windows;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.RichTextBoxUI.ColorPickers;
    using Cef;
    using Cef.Commands;
    using System.Collections.Generic;
    using Telerik.Windows.Documents.Layout;
    using System.Linq;
    using OfficeSuite.Controls.Wpf.FontControls;
    using FontSizeComboBox = OfficeSuite.Controls.Wpf.FontControls.FontSizeComboBox;

    /// <summary>
    /// Helper API for communication between UI and CommandBase objects
    /// </summary>
    public class MailEditorUI
    {
        /// <summary>
        /// The DP for setting the command
        /// </summary>
        public static readonly DependencyProperty HtmlEditorCommandProperty =
            DependencyProperty.RegisterAttached("HtmlEditorCommand", typeof(CommandBase), typeof(MailEditorUI), new PropertyMetadata(new PropertyChangedCallback(OnHtmlEditorCommandChanged)));

        /// <summary>
        /// Specifies a handler, that is raised when the control internal state/value is changed
        /// </summary>
        private static readonly DependencyProperty ControlStateChangedInternallyHandlerProperty =
            DependencyProperty.RegisterAttached("ControlStateChangedInternallyHandler", typeof(object), typeof(MailEditorUI));

        /// <summary>
        /// Specifies a handler, that is raised when the command state changes
        /// </summary>
        private static readonly DependencyProperty CommandStateChangedHandlerProperty =
            DependencyProperty.RegisterAttached("CommandStateChangedHandler", typeof(object), typeof(MailEditorUI));
        
        /// <summary>
        /// Specifies a handler, that is raised when control state changes internally
        /// </summary>
        private static readonly DependencyProperty ControlStateChangedHandlerProperty =
            DependencyProperty.RegisterAttached("ControlStateChangedHandler", typeof(object), typeof(MailEditorUI));

        private const string fontSizeFormat = "{0:0}";
        private const int minFontSize = 1;

        private const int maxFontSize = 1638;
        
        /// <summary>
        /// Sets the property HtmlEditorCommand
        /// </summary>
        /// <param name="element"></param>
        /// <param name="value"></param>
        public static void SetHtmlEditorCommand(UIElement element, CommandBase value)
        {
            element.SetValue(HtmlEditorCommandProperty, value);
        }

        /// <summary>
        /// Gets the property HtmlEditorCommand
        /// </summary>
        /// <param name="element"></param>
        /// <returns>the HtmlEditor Command</returns>
        public static CommandBase GetHtmlEditorCommand(UIElement element)
        {
            return (CommandBase)element.GetValue(HtmlEditorCommandProperty);
        }

        /// <summary>
        /// Gets the property ControlStateChangedInternallyHandlerProperty
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>the ControlStateChangedInternallyHandlerProperty</returns>
        private static object GetControlStateChangedInternallyHandler(DependencyObject obj)
        {
            // Only the color picker wiring uses this slot, where it stores a
            // FormattingColorPickerEventHandlerCollection.
            return obj.GetValue(ControlStateChangedInternallyHandlerProperty);
        }

        /// <summary>
        /// Sets the property ControlStateChangedInternallyHandlerProperty
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="value"></param>
        private static void SetControlStateChangedInternallyHandler(DependencyObject obj, object value)
        {
            obj.SetValue(ControlStateChangedInternallyHandlerProperty, value);
        }

        /// <summary>
        /// Only the first matching branch runs. Each test accepts the expected command type in
        /// either the old or the new value, so clearing the property (new value null) still reaches
        /// the routine that detaches the old command. Any other control and command combination
        /// wires nothing.
        /// </summary>
        private static void OnHtmlEditorCommandChanged(DependencyObject obj, DependencyPropertyChangedEventArgs eventArgs)
        {
            if (obj is ToggleButton &&
                 (eventArgs.NewValue is ToggleCommandBase ||
                 eventArgs.OldValue is ToggleCommandBase))
            {
                AttachToggleButtonToToggleCommand(obj as ToggleButton, eventArgs.OldValue as ToggleCommandBase, eventArgs.NewValue as ToggleCommandBase);
            }
            else if (obj is RadSplitButton &&
                 (eventArgs.NewValue is ToggleCommandBase ||
                 eventArgs.OldValue is ToggleCommandBase))
            {
                AttachSplitButtonToToggleCommand(obj as RadSplitButton, eventArgs.OldValue as ToggleCommandBase, eventArgs.NewValue as ToggleCommandBase);
            }
            else if (obj is FontSizeComboBox &&
                 (eventArgs.NewValue is ChangeFontSizeCommand ||
                 eventArgs.OldValue is ChangeFontSizeCommand))
            {
                AttachFontSizeComboBoxToCommand(obj as FontSizeComboBox, eventArgs.OldValue as ChangeFontSizeCommand, eventArgs.NewValue as ChangeFontSizeCommand);
            }
            else if (obj is MiraLor.RadRibbonFontComboBox &&
                     (eventArgs.NewValue is ChangeFontFamilyCommand ||
                     eventArgs.OldValue is ChangeFontFamilyCommand))
            {
                AttachFontFamilyComboBoxToCommand(obj as MiraLor.RadRibbonFontComboBox, eventArgs.OldValue as ChangeFontFamilyCommand, eventArgs.NewValue as ChangeFontFamilyCommand);
                
            }
            else if (obj is RadColorPicker &&
                     (eventArgs.NewValue is ChangeColorCommandBase ||
                      eventArgs.OldValue is ChangeColorCommandBase))
            {
                AttachRadColorPickerEvents(obj as RadColorPicker, eventArgs.OldValue as ChangeColorCommandBase, eventArgs.NewValue as ChangeColorCommandBase);
            }

            // This runs after the wiring routine because that routine still reads the stored
            // handler to unsubscribe the old command. Only the command-state slot is cleared; the
            // other two slots keep their delegates.
            if (eventArgs.OldValue != null && eventArgs.NewValue == null)
            {
                ClearAttachedProperties(obj);
            }
        }

        /// <summary>
        /// Assigns the command, moves the toggle-state subscription from the old command to the new
        /// one, and adds a drop-down handler that focuses the first toggle button inside the
        /// drop-down.
        /// </summary>
        private static void AttachSplitButtonToToggleCommand(RadSplitButton radSplitButton, ToggleCommandBase oldCommand, ToggleCommandBase newCommand)
        {
            radSplitButton.Command = newCommand;

            if (oldCommand != null)
            {
                // The handler is read back from the control because it is the same delegate
                // instance that was added to the old command, and removal needs that instance.
                var handler = GetToggleButtonHandler<bool>(radSplitButton);
                if (handler != null)
                {
                    oldCommand.ToggleStateChanged -= handler;
                }

                // This is a static method group, so removal matches the subscription made by the
                // earlier call.
                radSplitButton.DropDownOpened -= RadSplitButton_DropDownOpened;
            }

            if (newCommand != null)
            {
                EventHandler<PropertyChangedEventArgs<bool>> handler = (s, e) =>
                                                                       {
                                                                           radSplitButton.IsChecked = e.NewValue;
                                                                       };

                SetCommandStateChangedHandler(radSplitButton, handler);

                radSplitButton.DropDownOpened += RadSplitButton_DropDownOpened;

                // Called once before subscribing, so IsChecked shows the new command's current
                // state at once rather than after its next change.
                handler(newCommand, newCommand.GetEventArgs());
                newCommand.ToggleStateChanged += handler;
            }
        }

        private static void RadSplitButton_DropDownOpened(object sender, RoutedEventArgs e)
        {
            // If the drop-down content is not a DependencyObject, or it holds no
            // RadRibbonToggleButton, focus stays where it is.
            var dropDownChild = (sender as RadSplitButton).DropDownContent as DependencyObject;
            if (dropDownChild != null)
            {
                var firstButton = dropDownChild.FindVisualChildren<RadRibbonToggleButton>().FirstOrDefault();
                firstButton?.Focus();
            }
        }

        /// <summary>
        /// Clears the values of the attached properties
        /// </summary>
        /// <param name="obj"></param>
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
        /// Same wiring as the split button, without the drop-down focus handling.
        /// </summary>
        private static void AttachToggleButtonToToggleCommand(ToggleButton toggleButton, ToggleCommandBase oldCommand, ToggleCommandBase newCommand)
        {
            toggleButton.Command = newCommand;

            if (oldCommand != null)
            {
                var handler = GetToggleButtonHandler<bool>(toggleButton);
                if (handler != null)
                {
                    oldCommand.ToggleStateChanged -= handler;
                }
            }

            if (newCommand != null)
            {
                EventHandler<PropertyChangedEventArgs<bool>> handler = (s, e) => toggleButton.IsChecked = e.NewValue;

                SetCommandStateChangedHandler(toggleButton, handler);

                handler(newCommand, newCommand.GetEventArgs());
                newCommand.ToggleStateChanged += handler;
            }
        }

        /// <summary>
        /// The command is not assigned to the combo box here. Its own selection events execute
        /// ChangeFontSizeCommand directly, and every delegate made here is kept in a list in the
        /// control-state slot so the next call can remove them.
        /// </summary>
        private static void AttachFontSizeComboBoxToCommand(FontSizeComboBox comboBox, ChangeFontSizeCommand oldCommand, ChangeFontSizeCommand newCommand)
        {
            if (oldCommand != null)
            {
                var handler = GetToggleButtonHandler<float>(comboBox);
                if (handler != null)
                {
                    oldCommand.FontSizeChanged -= handler;
                }

                // This is the list stored by the previous call for this combo box.
                var eventHandlers =
                    GetControlStateChangedHandler(comboBox) as List<object>;

                if (eventHandlers != null)
                {
                    foreach (var eventHandler in eventHandlers)
                    {
                        if (eventHandler is EventHandler op1)
                        {
                            comboBox.DropDownClosed -= op1;
                        }

                        // The snapshot, selection-changed and selection-completed handlers are all
                        // EventHandler<EventArgs>, so each is removed from all three events.
                        if (eventHandler is EventHandler<EventArgs> eventArgsHandler)
                        {
                            comboBox.SelectionCommited -= eventArgsHandler;
                            comboBox.SelectedFontSizeChanged -= eventArgsHandler;
                            comboBox.FontSelectionCompleted -= eventArgsHandler;
                        }
                    }
                }
            }

            if (newCommand != null)
            {
                var eventHandlers = new List<object>();

                // A committed selection executes with TakeSnapshot true, while a live size change
                // executes with TakeSnapshot false. Both do nothing while SelectedFontSize is
                // null.
                EventHandler<EventArgs> commitionHandler = (s, e) =>
                {
                    if (comboBox.SelectedFontSize != null)
                    {
                        newCommand.TakeSnapshot = true;
                        newCommand.Execute(comboBox.SelectedFontSize.Value);
                    }
                };
                eventHandlers.Add(commitionHandler);
                comboBox.SelectionCommited += commitionHandler;

                EventHandler<EventArgs> selectedFontSizeChangedHandler = (s, e) =>
                {
                    if (comboBox.SelectedFontSize != null)
                    {
                        newCommand.TakeSnapshot = false;
                        newCommand.Execute(comboBox.SelectedFontSize.Value);
                    }
                };
                eventHandlers.Add(selectedFontSizeChangedHandler);
                comboBox.SelectedFontSizeChanged += selectedFontSizeChangedHandler;

                // Pushes the command's size into the control, but not while the combo box has
                // keyboard focus, so a size being typed is not overwritten. The selection handler
                // is detached around the update so that showing the size does not execute the
                // command again. Text uses the float's ToString, so 12 shows as "12".
                EventHandler<PropertyChangedEventArgs<float>> handler = (s, e) =>
                {
                    if (!comboBox.IsKeyboardFocusWithin)
                    {
                        comboBox.SelectedFontSizeChanged -= selectedFontSizeChangedHandler;
                        comboBox.SelectedFontSize = e.NewValue;
                        comboBox.Text = e.NewValue.ToString();
                        comboBox.SelectedFontSizeChanged += selectedFontSizeChangedHandler;
                    }
                };

                // Focus goes back to the editor only if the combo box still holds it when
                // selection completes.
                EventHandler<EventArgs> fontSelectionCompletedHandler = (s, e) =>
                {
                    if (comboBox.IsKeyboardFocusWithin)
                    {
                        newCommand.AssociatedHtmlEditor.SetFocus();
                    }

                };
                eventHandlers.Add(fontSelectionCompletedHandler);
                comboBox.FontSelectionCompleted += fontSelectionCompletedHandler;

                // Initial display uses 12 as the new value and 0 as the old one, because no
                // current size is read from the command here.
                handler(newCommand, new PropertyChangedEventArgs<float>(0.0f, 12.0f));
                SetCommandStateChangedHandler(comboBox, handler);
                newCommand.FontSizeChanged += handler;
                // The detach loop skips this list entry because it is neither of the delegate
                // types it checks. Its removal from FontSizeChanged goes through the command-state
                // slot instead.
                eventHandlers.Add(handler);

                SetControlStateChangedHandler(comboBox, eventHandlers);
            }
        }
        /// <summary>
        /// Assigns the command and mirrors font family changes from the command into the combo box.
        /// The delegates are stored for later removal: the family handler in the command-state
        /// slot, the drop-down-closed handler in the control-state slot.
        /// </summary>
        private static void AttachFontFamilyComboBoxToCommand(MiraLor.RadRibbonFontComboBox radComboBox, ChangeFontFamilyCommand oldCommand, ChangeFontFamilyCommand newCommand)
        {
            radComboBox.Command = newCommand;

            if (oldCommand != null)
            {
                var handler = GetToggleButtonHandler<FontFamily>(radComboBox);
                if (handler != null)
                {
                    oldCommand.FontFamilyChanged -= handler;
                }
                var op = GetControlStateChangedHandler(radComboBox) as EventHandler;
                if (op != null)
                {
                    radComboBox.DropDownClosed -= op;
                }

                radComboBox.ExternalRestoreFocusEvent -= RadComboBoxOnExternalRestoreFocusEvent;
            }

            if (newCommand != null)
            {
                EventHandler<PropertyChangedEventArgs<FontFamily>> fontFamilyChanged = (s, e) =>
                {
                    // With item containers, the font is matched against item Tags; otherwise it is
                    // looked up among the registered fonts.
                    if (radComboBox.Items.Count > 0)//i items are not generated in the combobox, this list of fonts doesn't work. 
                                                  //If we know that items are generated, i need to check if they specify RadComboBoxItem
                        if (radComboBox.Items[0] is RadComboBoxItem)// items are RadComboBoxItem
                        {
                            if (e.NewValue == null)
                            {
                                // A null family clears the text. The command is detached while the
                                // text changes and is reassigned afterwards.
                                radComboBox.Command = null;
                                radComboBox.Text = string.Empty;
                                radComboBox.Command = newCommand;
                                return;
                            }

                            foreach (RadComboBoxItem item in radComboBox.Items)
                            {
                                // The match is exact and case-sensitive against the Tag string. If
                                // no item matches, the selection and the command stay as they
                                // were.
                                if ((item.Tag as string) == e.NewValue.Source)
                                {
                                    radComboBox.Command = null;
                                    radComboBox.SelectedItem = item;
                                    radComboBox.Command = newCommand;
                                    return;
                                }
                            }
                        }
                        else//they are not items
                        {
                            if (e.NewValue == null)
                            {
                                radComboBox.Command = null;
                                radComboBox.Text = string.Empty;
                                radComboBox.Command = newCommand;
                                return;
                            }

                            radComboBox.Command = null;
                            // The lookup ignores case, so a Source of "arial" selects a registered
                            // "Arial". Tag mirrors whatever was selected, including null.
                            radComboBox.SelectedValue = Telerik.Windows.Documents.Layout.FontManager.GetRegisteredFonts()
                                .FirstOrDefault(font => font.Source.ToLower() == e.NewValue.Source.ToLower());
                            radComboBox.Tag = radComboBox.SelectedValue;
                            // A family that is not registered is still shown by name through Text,
                            // Tag and SelectedFontName.
                            if (radComboBox.SelectedValue == null)
                            {
                                radComboBox.Text = e.NewValue.Source;
                                radComboBox.Tag = e.NewValue.Source;
                                radComboBox.SelectedFontName = e.NewValue.Source;
                            }

                            radComboBox.Command = newCommand;
                        }
                };
                
                // The first sync is queued on the editor's dispatcher instead of running inline,
                // with Arial as the new value and null as the old one. It runs after the current
                // dispatcher work, when the combo box's items may already exist.
                newCommand.AssociatedHtmlEditor.Dispatcher.BeginInvoke(new Action(() =>
                {
                    fontFamilyChanged(newCommand, new PropertyChangedEventArgs<FontFamily>(null, new FontFamily("Arial")));
                }));
                
                SetCommandStateChangedHandler(radComboBox, fontFamilyChanged);
                newCommand.FontFamilyChanged += fontFamilyChanged;

                // Closing the drop-down returns focus to the editor.
                EventHandler dropDownClosedHandler = (s, e) =>
                {
                    newCommand.AssociatedHtmlEditor.SetFocus();
                };
                SetControlStateChangedHandler(radComboBox, dropDownClosedHandler);
                radComboBox.DropDownClosed += dropDownClosedHandler;
                radComboBox.ExternalRestoreFocusEvent += RadComboBoxOnExternalRestoreFocusEvent;
            }
        }

        /// <summary>
        /// The editor is found through the sender's current Command. While that Command is null, or
        /// is not a ChangeFontFamilyCommand, focus is not moved.
        /// </summary>
        private static void RadComboBoxOnExternalRestoreFocusEvent(object sender)
        {
            (((sender as MiraLor.RadRibbonFontComboBox)?.Command as ChangeFontFamilyCommand))
                ?.AssociatedHtmlEditor.SetFocus();

        }

        /// <summary>
        /// Links a color picker to a color command in both directions, using both stored slots: the
        /// command's ColorChanged handler and the picker's four event handlers.
        /// </summary>
        private static void AttachRadColorPickerEvents(RadColorPicker colorPicker, ChangeColorCommandBase oldCommand, ChangeColorCommandBase newCommand)
        {
            //There two color pickers currently - one for text color and one for highlight color

            if (oldCommand != null)
            {
                // These are the delegate instances stored by the previous call, so removal matches
                // what was added.
                oldCommand.ColorChanged -= (EventHandler<PropertyChangedEventArgs<Color>>)GetCommandStateChangedHandler(colorPicker);

                FormattingColorPickerEventHandlerCollection handlerCollection = (FormattingColorPickerEventHandlerCollection)GetControlStateChangedInternallyHandler(colorPicker);
                colorPicker.SelectedColorChanged -= handlerCollection.SelectedColorChangedHandler;
                colorPicker.Click -= handlerCollection.ClickHandler;
                colorPicker.DropDownOpened -= handlerCollection.DropDownOpenedHandler;
                colorPicker.DropDownClosed -= handlerCollection.DropDownClosedHandler;
            }

            if (newCommand != null)
            {
                // The command runs only when CanExecute(null) allows it, and always with the
                // picker's current SelectedColor.
                Action executeCommandHandler = () =>
                {
                    if (newCommand.CanExecute(null))
                    {
                        newCommand.Execute(colorPicker.SelectedColor);
                    }
                };

                // A FormattingColorPicker also records the new color as its ActiveColor before the
                // command runs.
                EventHandler selectedColorChangedHandler = (s, e) =>
                {
                    if (colorPicker is FormattingColorPicker)
                    {
                        ((FormattingColorPicker)colorPicker).ActiveColor = colorPicker.SelectedColor;
                    }
                    executeCommandHandler();
                };

                // A click reapplies the current SelectedColor without opening the drop-down, then
                // returns focus to the editor.
                RoutedEventHandler clickEvent = (s, e) =>
                {
                    executeCommandHandler();
                    newCommand.AssociatedHtmlEditor.SetFocus();
                };

                colorPicker.SelectedColorChanged += selectedColorChangedHandler;
                colorPicker.Click += clickEvent;

                // On opening, the picker loads the editor's current color: ForeColor for
                // ChangeForeColorCommand, HighlightColor for ChangeHighlightColorCommand, and
                // nothing for other color commands. The selection handler is detached meanwhile so
                // that loading the color does not execute the command.
                RadRoutedEventHandler dropDownOpenedHandler = (s, e) =>
                {
                    colorPicker.SelectedColorChanged -= selectedColorChangedHandler;
                    var editor = newCommand.AssociatedHtmlEditor;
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

                RadRoutedEventHandler dropDownClosedHandler = (s, e) =>
                {
                    newCommand.AssociatedHtmlEditor.SetFocus();
                };

                colorPicker.DropDownOpened += dropDownOpenedHandler;
                colorPicker.DropDownClosed += dropDownClosedHandler;

                // The four delegates are stored so the next call for this picker can remove
                // exactly these instances.
                var handlerCollection = new FormattingColorPickerEventHandlerCollection();
                handlerCollection.SelectedColorChangedHandler = selectedColorChangedHandler;
                handlerCollection.ClickHandler = clickEvent;
                handlerCollection.DropDownOpenedHandler = dropDownOpenedHandler;
                handlerCollection.DropDownClosedHandler = dropDownClosedHandler;
                SetControlStateChangedInternallyHandler(colorPicker, handlerCollection);

                EventHandler enabledStateChangedHandler = (s, a) =>
                {
                    colorPicker.IsEnabled = newCommand.CanExecute(null);
                };

                // Carries color changes from the command into the picker, updating ActiveColor for
                // a FormattingColorPicker.
                EventHandler<PropertyChangedEventArgs<Color>> colorChangedHandler = (sender, e) =>
                {
                    if (colorPicker is FormattingColorPicker)
                    {
                        ((FormattingColorPicker)colorPicker).ActiveColor = e.NewValue;
                    }
                    // set the color picker value 
                    if (colorPicker != null)
                    {
                        // The selected-colour handler is detached meanwhile so that showing the
                        // colour does not apply it again.
                        colorPicker.SelectedColorChanged -= selectedColorChangedHandler;
                        colorPicker.SelectedColor = e.NewValue;
                        colorPicker.SelectedColorChanged += selectedColorChangedHandler;
                    }
                };

                newCommand.ColorChanged += colorChangedHandler;
                SetCommandStateChangedHandler(colorPicker, colorChangedHandler);

                // Called once at the end of wiring, so IsEnabled reflects CanExecute(null) as it
                // stands at attach time.
                enabledStateChangedHandler(newCommand, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Returns null when the command-state slot is empty or holds a delegate for a different T;
        /// a slot read with bool on the font size combo box, for example, gives null.
        /// </summary>
        private static EventHandler<PropertyChangedEventArgs<T>> GetToggleButtonHandler<T>(DependencyObject toggleButton)
        {
            return GetCommandStateChangedHandler(toggleButton) as EventHandler<PropertyChangedEventArgs<T>>;
        }

        /// <summary>
        /// Holds the picker's four delegates together in one object so one attached property can
        /// store them for later removal.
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
