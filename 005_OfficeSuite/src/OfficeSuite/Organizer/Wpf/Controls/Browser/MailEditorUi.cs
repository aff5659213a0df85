/*
 * Attached behaviour that wires ribbon controls to mail-editor commands: setting the
 * HtmlEditorCommand attached property on a toggle button, split button, font-size combo,
 * font-family combo or colour picker runs OnHtmlEditorCommandChanged, which sends the control to a
 * matching Attach method. Each Attach method first unhooks the handlers stored for the old
 * command, then subscribes new ones in two directions. Control events execute the command, and
 * command state events (toggle state, font size, font family, colour) push the editor's state back
 * into the control. The handler delegates are lambdas that capture the control, so they are kept
 * in private attached properties on that control. This lets a later change of command remove
 * exactly the same delegate instances. Several handlers return keyboard focus to the associated
 * HTML editor once a drop-down or selection is finished, unless the control sits inside a popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Fluent;
using OfficeSuite.Controls.Wpf.FontControls;
using OfficeSuite.Mail.Cef;
using OfficeSuite.Mail.Cef.Commands;
using ToggleButton = Fluent.ToggleButton;

namespace OfficeSuite.Organizer.Wpf.Controls.Browser
{
    public class MailEditorUi
    {
        #region Properties
        /// <summary>
        /// Public entry point; the change callback does all wiring, so assigning or replacing the
        /// command is the only call a control needs.
        /// </summary>
        public static readonly DependencyProperty HtmlEditorCommandProperty = DependencyProperty.RegisterAttached(
            "HtmlEditorCommand",
            typeof(CommandBase),
            typeof(MailEditorUi),
            new PropertyMetadata(OnHtmlEditorCommandChanged));

        /// <summary>
        /// Holds the FormattingColorPickerEventHandlerCollection of a colour picker, so its four
        /// control handlers can be removed together.
        /// </summary>
        private static readonly DependencyProperty controlStateChangedInternallyHandlerProperty =
            DependencyProperty.RegisterAttached("controlStateChangedInternallyHandler", typeof(object), typeof(MailEditorUi));

        /// <summary>
        /// Holds the single handler subscribed to the command's state event (toggle, font size,
        /// font family or colour), read back through GetToggleButtonHandler or a cast when the
        /// command is replaced.
        /// </summary>
        private static readonly DependencyProperty commandStateChangedHandlerProperty =
            DependencyProperty.RegisterAttached("commandStateChangedHandler", typeof(object), typeof(MailEditorUi));

        /// <summary>
        /// Holds the control-side handlers: a List&lt;object&gt; for the font-size combo and a
        /// plain EventHandler for the font-family combo.
        /// </summary>
        private static readonly DependencyProperty controlStateChangedHandlerProperty =
            DependencyProperty.RegisterAttached("controlStateChangedHandler", typeof(object), typeof(MailEditorUi));
        #endregion

        #region constants
        private const string FontSizeFormat = "{0:0}";
        private const int MinFontSize = 1;
        private const int MaxFontSize = 1638;
        #endregion

        #region Methods

        public static void SetHtmlEditorCommand(UIElement element, CommandBase value)
        {
            element.SetValue(HtmlEditorCommandProperty, value);
        }

        public static CommandBase GetHtmlEditorCommand(UIElement element)
        {
            return (CommandBase)element.GetValue(HtmlEditorCommandProperty);
        }

        private static object GetcontrolStateChangedInternallyHandler(DependencyObject obj)
        {
            return obj.GetValue(controlStateChangedInternallyHandlerProperty);
        }

        private static void SetcontrolStateChangedInternallyHandler(DependencyObject obj, object value)
        {
            obj.SetValue(controlStateChangedInternallyHandlerProperty, value);
        }

        private static void OnHtmlEditorCommandChanged(DependencyObject obj, DependencyPropertyChangedEventArgs eventArgs)
        {
            // Branches are tried in order and the first one matching both control type and command
            // type wins; a pairing that matches none is not wired. The check accepts either old or
            // new value, so replacing a command by null still reaches the Attach method to unhook.
            if (obj is System.Windows.Controls.Primitives.ToggleButton
                && (eventArgs.NewValue is ToggleCommandBase || eventArgs.OldValue is ToggleCommandBase))
            {
                AttachToggleButtonToToggleCommand(
                    obj as System.Windows.Controls.Primitives.ToggleButton,
                    eventArgs.OldValue as ToggleCommandBase,
                    eventArgs.NewValue as ToggleCommandBase);
            }
            else if (obj is SplitButton
                     && (eventArgs.NewValue is ToggleCommandBase || eventArgs.OldValue is ToggleCommandBase))
            {
                AttachSplitButtonToToggleCommand(
                    obj as SplitButton,
                    eventArgs.OldValue as ToggleCommandBase,
                    eventArgs.NewValue as ToggleCommandBase);
            }
            else if (obj is FontSizeComboBox
                     && (eventArgs.NewValue is ChangeFontSizeCommand || eventArgs.OldValue is ChangeFontSizeCommand))
            {
                AttachFontSizeComboBoxToCommand(
                    obj as FontSizeComboBox,
                    eventArgs.OldValue as ChangeFontSizeCommand,
                    eventArgs.NewValue as ChangeFontSizeCommand);
            }
            else if (obj is MiraLor.RadRibbonFontComboBox comboBox
                     && (eventArgs.NewValue is ChangeFontFamilyCommand || eventArgs.OldValue is ChangeFontFamilyCommand))
            {
                AttachFontFamilyComboBoxToCommand(
                    obj as MiraLor.RadRibbonFontComboBox,
                    eventArgs.OldValue as ChangeFontFamilyCommand,
                    eventArgs.NewValue as ChangeFontFamilyCommand);
            }
            else if (obj is QuareFen.Wpf.Controls.MSColorPicker colorPicker
                     && (eventArgs.NewValue is ChangeColorCommandBase || eventArgs.OldValue is ChangeColorCommandBase))
            {
                AttachRadColorPickerEvents(
                    obj as QuareFen.Wpf.Controls.MSColorPicker,
                    eventArgs.OldValue as ChangeColorCommandBase,
                    eventArgs.NewValue as ChangeColorCommandBase);
            }

            // Only when a command is removed outright is the stored command handler cleared;
            // switching from one command to another keeps the property, which the Attach method
            // has already overwritten.
            if (eventArgs.OldValue != null && eventArgs.NewValue == null)
            {
                ClearAttachedProperties(obj);
            }
        }

        private static void AttachSplitButtonToToggleCommand(
            SplitButton radSplitButton,
            ToggleCommandBase oldCommand,
            ToggleCommandBase newCommand)
        {
            radSplitButton.Command = newCommand;
            if (oldCommand is not null)
            {
                // Gets the exact delegate subscribed at attach time; if the stored object is not a
                // bool handler, the cast yields null and nothing is unsubscribed.
                var toggleButtonHandler = GetToggleButtonHandler<bool>(radSplitButton);

                if (toggleButtonHandler is not null)
                {
                    oldCommand.ToggleStateChanged -= toggleButtonHandler;
                }

                radSplitButton.DropDownOpened -= FluentSplitButton_DropDownOpened;
                radSplitButton.DropDownClosed -= FluentSplitButton_DropDownClosed;
            }

            if (newCommand is not null)
            {
                EventHandler<PropertyChangedEventArgs<bool>> toggleButtonHandler = (s, e) =>
                {
                    radSplitButton.IsChecked = e.NewValue;
                };

                SetcommandStateChangedHandler(radSplitButton, toggleButtonHandler);
                radSplitButton.DropDownOpened += FluentSplitButton_DropDownOpened;
                radSplitButton.DropDownClosed += FluentSplitButton_DropDownClosed;

                // Called once directly with the command's current arguments so IsChecked matches
                // the editor before any change is raised.
                toggleButtonHandler(newCommand, newCommand.GetEventArgs());
                newCommand.ToggleStateChanged += toggleButtonHandler;
            }
        }

        private static void FluentSplitButton_DropDownOpened(object sender, EventArgs e)
        {
            var popupSplitButton = (sender as SplitButton)?.DropDownPopup;
            
            // Moves focus to the first Fluent toggle button found in the drop-down content;
            // nothing happens if the popup or such a button is absent.
            popupSplitButton?.Child.FindVisualChildren<ToggleButton>().FirstOrDefault()?.Focus();
        }

        private static void FluentSplitButton_DropDownClosed(object sender, EventArgs e)
        {
            // Focus goes back to the HTML editor only when the split button is not itself hosted
            // in a popup, so closing a nested drop-down does not pull focus out of the outer
            // popup.
            var parentPopup = ((UIElement)sender).FindParent<Popup>(false);

            if (parentPopup == null)
            {
                ((sender as SplitButton)?.Command as ToggleCommandBase)?.AssociatedHtmlEditor.SetFocus();
            }
        }

        private static void ClearAttachedProperties(DependencyObject obj)
        {
            obj.ClearValue(commandStateChangedHandlerProperty);
        }

        private static object GetcommandStateChangedHandler(DependencyObject obj)
        {
            return obj.GetValue(commandStateChangedHandlerProperty);
        }

        private static void SetcommandStateChangedHandler(DependencyObject obj, object value)
        {
            obj.SetValue(commandStateChangedHandlerProperty, value);
        }

        private static object GetcontrolStateChangedHandler(DependencyObject obj)
        {
            return obj.GetValue(controlStateChangedHandlerProperty);
        }

        private static void SetcontrolStateChangedHandler(DependencyObject obj, object value)
        {
            obj.SetValue(controlStateChangedHandlerProperty, value);
        }

        private static void AttachToggleButtonToToggleCommand(
            System.Windows.Controls.Primitives.ToggleButton toggleButton,
            ToggleCommandBase oldCommand,
            ToggleCommandBase newCommand)
        {
            toggleButton.Command = newCommand;
            if (oldCommand is not null)
            {
                var toggleButtonHandler = GetToggleButtonHandler<bool>(toggleButton);
                if (toggleButtonHandler is not null)
                {
                    oldCommand.ToggleStateChanged -= toggleButtonHandler;
                }
            }

            if (newCommand is not null)
            {
                EventHandler<PropertyChangedEventArgs<bool>> toggleButtonHandler = (s, e) =>
                {
                    toggleButton.IsChecked = e.NewValue;
                };

                SetcommandStateChangedHandler(toggleButton, toggleButtonHandler);

                // Same initial sync as for split buttons: IsChecked takes the command's current
                // state before the subscription.
                toggleButtonHandler(newCommand, newCommand.GetEventArgs());
                newCommand.ToggleStateChanged += toggleButtonHandler;
            }
        }

        private static void AttachFontSizeComboBoxToCommand(
            FontSizeComboBox comboBox,
            ChangeFontSizeCommand oldCommand,
            ChangeFontSizeCommand newCommand)
        {
            if (oldCommand is not null)
            {
                // The command-side font-size handler is stored as a
                // PropertyChangedEventArgs<float> handler, so it is fetched with float and removed
                // from FontSizeChanged.
                var changedHandler = GetToggleButtonHandler<float>(comboBox);
                if (changedHandler is not null)
                {
                    oldCommand.FontSizeChanged -= changedHandler;
                }

                if (GetcontrolStateChangedHandler(comboBox) is List<object> controlHandlerCollection)
                {
                    // The list does not record which event each delegate came from, so every
                    // EventHandler<EventArgs> is removed from all three combo events; the float
                    // handler in the list matches neither type test and is removed through the
                    // path above.
                    foreach (var handler in controlHandlerCollection)
                    {
                        if (handler is EventHandler eventHandler)
                        {
                            comboBox.DropDownClosed -= eventHandler;
                        }
                        else if (handler is EventHandler<EventArgs> eventHandlerArgs)
                        {
                            comboBox.SelectionCommited -= eventHandlerArgs;
                            comboBox.SelectedFontSizeChanged -= eventHandlerArgs;
                            comboBox.FontSelectionCompleted -= eventHandlerArgs;
                        }
                    }
                }
            }

            if (newCommand is not null)
            {
                List<object> controlHandlerCollection = new();

                // A committed selection runs the command with TakeSnapshot true, whereas the live
                // SelectedFontSizeChanged path below runs it with TakeSnapshot false; both skip a
                // null size.
                EventHandler<EventArgs> eventHandler = (s, e) =>
                {
                    if (comboBox.SelectedFontSize is not null)
                    {
                        newCommand.TakeSnapshot = true;
                        newCommand.Execute(comboBox.SelectedFontSize);
                    }
                };
                controlHandlerCollection.Add(eventHandler);
                comboBox.SelectionCommited += eventHandler;

                EventHandler<EventArgs> selectedFontSizeChangedHandler = (s, e) =>
                {
                    if (comboBox.SelectedFontSize is not null)
                    {
                        newCommand.TakeSnapshot = false;
                        newCommand.Execute(comboBox.SelectedFontSize);
                    }
                };
                controlHandlerCollection.Add(selectedFontSizeChangedHandler);
                comboBox.SelectedFontSizeChanged += selectedFontSizeChangedHandler;

                EventHandler<PropertyChangedEventArgs<float>> fontSizeChangedHandler = (s, e) =>
                {
                    // The combo is updated only when keyboard focus is outside it, so a size the
                    // user is typing is not overwritten by the editor's report.
                    if (!comboBox.IsKeyboardFocusWithin)
                    {
                        // The live-change handler is detached while SelectedFontSize and Text are
                        // set, so displaying the editor's size does not execute the command again;
                        // e.g. a reported 14 sets SelectedFontSize 14 and Text "14" without a
                        // round trip.
                        comboBox.SelectedFontSizeChanged -= selectedFontSizeChangedHandler;
                        comboBox.SelectedFontSize = e.NewValue;
                        comboBox.Text = e.NewValue.ToString();
                        comboBox.SelectedFontSizeChanged += selectedFontSizeChangedHandler;
                    }
                };
                EventHandler<EventArgs> fontSelectionCompleted = (s, e) =>
                {
                    //skip restore focus if popup is opened
                    var parentPopup = ((UIElement)s).FindParent<Popup>(false);
                    if (parentPopup == null)
                    {
                        newCommand.AssociatedHtmlEditor.SetFocus();
                    }
                };
                controlHandlerCollection.Add(fontSelectionCompleted);
                comboBox.FontSelectionCompleted += fontSelectionCompleted;
                // Initial display before the command reports anything: the combo shows 12 (the old
                // value 0 is ignored by the handler).
                fontSizeChangedHandler(newCommand, new PropertyChangedEventArgs<float>(0, 12));
                SetcommandStateChangedHandler(comboBox, fontSizeChangedHandler);
                newCommand.FontSizeChanged += fontSizeChangedHandler;
                controlHandlerCollection.Add(fontSizeChangedHandler);

                // All control-side delegates for this combo are stored together so the removal
                // loop above can find them when the command changes.
                SetcontrolStateChangedHandler(comboBox, controlHandlerCollection);
            }
        }

        private static void AttachFontFamilyComboBoxToCommand(
            MiraLor.RadRibbonFontComboBox radComboBox,
            ChangeFontFamilyCommand oldCommand,
            ChangeFontFamilyCommand newCommand)
        {
            // The combo's own Command is set first, so it is in place before any old handlers are
            // unhooked or new ones added.
            radComboBox.Command = newCommand;
            if (oldCommand is not null)
            {
                var changedHandler = GetToggleButtonHandler<FontFamily>(radComboBox);
                if (changedHandler is not null)
                {
                    oldCommand.FontFamilyChanged -= changedHandler;
                }

                if (GetcontrolStateChangedHandler(radComboBox) is EventHandler dropDownHandler)
                {
                    radComboBox.DropDownClosed -= dropDownHandler;
                }

                radComboBox.ExternalRestoreFocusEvent -= RadComboBoxOnExternalRestoreFocusEvent;
            }

            if (newCommand is not null)
            {
                EventHandler<PropertyChangedEventArgs<FontFamily>> fontFamilyChanged = (s, e) =>
                {
                    if (radComboBox.Items.Count > 0)
                    {
                        // A null family clears the text; the command is detached around the change
                        // and restored afterwards, so the update is made while no command is
                        // attached.
                        if (e.NewValue == null)
                        {
                            radComboBox.Command = null;
                            radComboBox.Text = string.Empty;
                            radComboBox.Command = newCommand;
                            return;
                        }

                        radComboBox.Command = null;
                        // Matches case-insensitively on the family's Source, e.g. Source "arial"
                        // selects the entry named "Arial"; Tag mirrors the selected entry.
                        radComboBox.SelectedValue =
                            MiraLor.RegularFontsViewModel.RegularFonts.FirstOrDefault(font =>
                                font.FontName.ToLower() == e.NewValue.Source.ToLower());
                        radComboBox.Tag = radComboBox.SelectedValue;

                        // A family with no entry in the regular font list is still shown by its
                        // raw name in Text, Tag and SelectedFontName.
                        if (radComboBox.SelectedValue == null)
                        {                           
                            radComboBox.Text = e.NewValue.Source;
                            radComboBox.Tag = e.NewValue.Source;
                            radComboBox.SelectedFontName = e.NewValue.Source;
                        }

                        radComboBox.Command = newCommand;
                    }
                };

                // The initial Arial display is queued on the editor's dispatcher rather than run
                // now, and takes effect only if the combo has items when it runs.
                newCommand.AssociatedHtmlEditor.Dispatcher.BeginInvoke(() =>
                {
                    fontFamilyChanged(newCommand, new PropertyChangedEventArgs<FontFamily>(default, new FontFamily("Arial")));
                });

                SetcommandStateChangedHandler(radComboBox, fontFamilyChanged);
                newCommand.FontFamilyChanged += fontFamilyChanged;

                EventHandler dropDownClosed = (s, e) =>
                {
                    //skip restore focus if popup is opened
                    var parentPopup = ((UIElement)s).FindParent<Popup>(false);
                    if (parentPopup == null)
                    {
                        newCommand.AssociatedHtmlEditor.SetFocus();
                    }
                };
                // Stored so the removal branch above can unsubscribe this same delegate from
                // DropDownClosed.
                SetcontrolStateChangedHandler(radComboBox, dropDownClosed);
                radComboBox.DropDownClosed += dropDownClosed;

                radComboBox.ExternalRestoreFocusEvent += RadComboBoxOnExternalRestoreFocusEvent;
            }
        }

        /// <summary>
        /// Static, so the same method instance can be removed by the -= above; it reaches the
        /// editor through the combo's current Command.
        /// </summary>
        private static void RadComboBoxOnExternalRestoreFocusEvent(object sender)
        {
            //skip restore focus if popup is opened
            var parentPopup = ((UIElement)sender).FindParent<Popup>(false);
            if (parentPopup == null)
            {
                ((sender as MiraLor.RadRibbonFontComboBox)?.Command as ChangeFontFamilyCommand)?.AssociatedHtmlEditor.SetFocus();
            }
        }

        /// <summary>
        /// Bundles the four colour-picker control handlers into one object, since one attached
        /// property holds them all.
        /// </summary>
        private class FormattingColorPickerEventHandlerCollection
        {
            public EventHandler SelectedColorChangedHandler { get; set; }

            public RoutedEventHandler ClickHandler { get; set; }

            public RoutedEventHandler DropDownOpenedHandler { get; set; }

            public RoutedEventHandler DropDownClosedHandler { get; set; }
        }

        private static void AttachRadColorPickerEvents(
            QuareFen.Wpf.Controls.MSColorPicker colorPicker,
            ChangeColorCommandBase oldCommand,
            ChangeColorCommandBase newCommand)
        {
            if (oldCommand is not null)
            {
                // Remove the command value changed handler
                oldCommand.ColorChanged -= (EventHandler<Color>)GetcommandStateChangedHandler(colorPicker);

                //remove the events handlers
                var handlerCollection = (FormattingColorPickerEventHandlerCollection)GetcontrolStateChangedInternallyHandler(colorPicker);
                colorPicker.SelectedColorChanged -= handlerCollection.SelectedColorChangedHandler;
                colorPicker.Click -= handlerCollection.ClickHandler;
                colorPicker.DropDownOpened -= handlerCollection.DropDownOpenedHandler;
                colorPicker.DropDownClosed -= handlerCollection.DropDownClosedHandler;
            }

            if (newCommand is not null)
            {
                // Applies the picker's current SelectedColor, but only while the command reports
                // that it can execute.
                Action positionTest = () =>
                {
                    if (newCommand.CanExecute(null))
                    {
                        newCommand.Execute(colorPicker.SelectedColor);
                    }
                };

                EventHandler selectedColorChangedHandler = (s, e) => { positionTest(); };

                // A click reapplies the current colour (the main part of a split colour button)
                // and then returns focus to the editor.
                var clickHandler = new RoutedEventHandler((s, e) =>
                {
                    positionTest();

                    //skip restore focus if popup is opened
                    var parentPopup = ((UIElement)s).FindParent<Popup>(false);
                    if (parentPopup == null)
                    {
                        newCommand.AssociatedHtmlEditor.SetFocus();
                    }
                });

                colorPicker.SelectedColorChanged += selectedColorChangedHandler;
                colorPicker.Click += clickHandler;

                RoutedEventHandler dropDownOpened = (s, e) =>
                {
                    // While the drop-down opens, the command runs with the editor's current fore
                    // or highlight colour; the selection handler is detached so a picker change
                    // caused by this does not run positionTest. Other colour commands only detach
                    // and reattach.
                    colorPicker.SelectedColorChanged -= selectedColorChangedHandler;
                    var htmlEditor = newCommand.AssociatedHtmlEditor;

                    if (newCommand is ChangeForeColorCommand)
                    {
                        newCommand.Execute(htmlEditor.EditorStyle.ForeColor);
                    }
                    else if (newCommand is ChangeHighlightColorCommand)
                    {
                        newCommand.Execute(htmlEditor.EditorStyle.HighlightColor);
                    }

                    colorPicker.SelectedColorChanged += selectedColorChangedHandler;
                };

                var dropDownClosedHandler = new RoutedEventHandler((s, e) =>
                {
                    //skip restore focus if popup is opened
                    var parentPopup = ((UIElement)s).FindParent<Popup>(false);
                    if (parentPopup == null)
                    {
                        newCommand.AssociatedHtmlEditor.SetFocus();
                    }
                });

                colorPicker.DropDownOpened += dropDownOpened;
                colorPicker.DropDownClosed += dropDownClosedHandler;

                FormattingColorPickerEventHandlerCollection handlerCollection = new()
                {
                    SelectedColorChangedHandler = selectedColorChangedHandler,
                    ClickHandler = clickHandler,
                    DropDownOpenedHandler = dropDownOpened,
                    DropDownClosedHandler = dropDownClosedHandler
                };
                // Stored so a later command change can unsubscribe each of these four delegates.
                SetcontrolStateChangedInternallyHandler(colorPicker, handlerCollection);

                EventHandler canExecuteHandler = (s, a) => { colorPicker.IsEnabled = newCommand.CanExecute(null); };

                EventHandler<Color> handler = delegate (object? sender, Color color)
                {
                    if (colorPicker != null)
                    {
                        // The selected-colour handler is detached meanwhile so that showing the
                        // colour does not apply it again.
                        colorPicker.SelectedColorChanged -= selectedColorChangedHandler;
                        colorPicker.SelectedColor = color;
                        colorPicker.SelectedColorChanged += selectedColorChangedHandler;
                    }
                };

                newCommand.ColorChanged += handler;
                // Stored so the removal branch above can unsubscribe this delegate from
                // ColorChanged.
                SetcommandStateChangedHandler(colorPicker, handler);
                // Sets IsEnabled once from CanExecute at attach time.
                canExecuteHandler(newCommand, EventArgs.Empty);
            }
            
        }

        /// <summary>
        /// Reads the stored command handler and casts it to the state-change handler for T; the
        /// result is null when nothing is stored or the stored delegate is for another type.
        /// </summary>
        private static EventHandler<PropertyChangedEventArgs<T>> GetToggleButtonHandler<T>(DependencyObject toggleButton)
        {
            return GetcommandStateChangedHandler(toggleButton) as EventHandler<PropertyChangedEventArgs<T>>;
        }
        #endregion
    }
}
