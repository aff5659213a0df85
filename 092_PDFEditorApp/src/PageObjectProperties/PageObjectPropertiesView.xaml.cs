/*
 * Code-behind for a properties panel bound to the selected page element editor. Setting Editor
 * passes it to FontControl only when it is a TextBlockEditor. The routed command handlers flip,
 * rotate and align through Editor, send any exception to PDFApplication.HandleError, and mark the
 * command handled. The CanExecute handlers require a non-null editor that is writable and of the
 * right kind. Static preset lists supply numbers and matching display strings to combo boxes,
 * whose edits are committed on Enter or when a keyboard-driven drop-down closes.
 */
namespace PDFEditorApp.PageObjectProperties
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using PDF;
    using PDF.Controls.Editing;
    using PDFCommon;

    public partial class PageObjectPropertiesView : UserControl
    {
        public PageObjectPropertiesView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Backed by EditorProperty so that bindings can set it and OnEditorChanged runs on each
        /// change.
        /// </summary>
        public PageElementEditor Editor
        {
            get
            {
                return this.GetValue(EditorProperty) as PageElementEditor;
            }
            set
            {
                this.SetValue(EditorProperty, value);
            }
        }

        public static readonly DependencyProperty EditorProperty = DependencyProperty.Register(
            "Editor",
            typeof(PageElementEditor),
            typeof(PageObjectPropertiesView),
            new FrameworkPropertyMetadata(OnEditorChanged));

        /// <summary>
        /// Runs on every change, including a change to null. The as cast means a non-text editor
        /// sets FontControl.Editor to null instead of leaving an earlier text editor attached.
        /// </summary>
        private static void OnEditorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var pageObjectProperties = (PageObjectPropertiesView)d;
            pageObjectProperties.FontControl.Editor = pageObjectProperties.Editor as TextBlockEditor;
        }

        /// <summary>
        /// A null Editor makes this a no-op. The finally block marks the command handled even when
        /// the flip throws, so routing stops here either way.
        /// </summary>
        private void OnFlipHorizontally(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                this.Editor?.FlipHorizontally();
            }
            catch (Exception ex)
            {
                PDFApplication.HandleError(ex, true);
            }
            finally
            {
                e.Handled = true;
            }
        }

        private void OnFlipVertically(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                this.Editor?.FlipVertically();
            }
            catch (Exception ex)
            {
                PDFApplication.HandleError(ex, true);
            }
            finally
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Flipping is disabled for text blocks, even writable ones, while the
        /// CanExecuteTextPropertiesCommand handler enables text-property commands only for them.
        /// </summary>
        private void CanFlipObject(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.Editor != null && !this.Editor.IsReadOnly && !(this.Editor is TextBlockEditor);
            e.Handled = true;
        }

        private void CanRotateObject(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.Editor != null && !this.Editor.IsReadOnly && this.Editor.SupportsRotation;
            e.Handled = true;
        }

        /// <summary>
        /// The clockwise handler passes -90 and the counterclockwise handler passes +90, following
        /// the sign convention of Rotate; swapping the values would reverse both commands.
        /// </summary>
        private void OnRotateClockwise(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                this.Editor?.Rotate(-90);
            }
            catch (Exception ex)
            {
                PDFApplication.HandleError(ex, true);
            }
            finally
            {
                e.Handled = true;
            }
        }

        private void OnRotateCounterclockwise(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                this.Editor?.Rotate(90);
            }
            catch (Exception ex)
            {
                PDFApplication.HandleError(ex, true);
            }
            finally
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Each Names sequence is a lazy Select over its Values list, so the two stay
        /// index-aligned. Because Select is lazy, ToString runs on every enumeration using the
        /// culture current at that moment; -0.25 may appear as -0,25 under a comma-decimal culture.
        /// </summary>
        public static IEnumerable<double> PredefinedCharacterSpacingValues { get; } = new List<double>() { -0.5, -0.25, -0.1, 0, 0.1, 0.25, 0.5, 0.75, 1, 2 };

        public static IEnumerable<string> PredefinedCharacterSpacingNames { get; } = PredefinedCharacterSpacingValues.Select(x => x.ToString());

        public static IEnumerable<int> PredefinedHorizontalTextScalingValues { get; } = new List<int>() { 80, 85, 90, 95, 100, 105, 110, 115, 120 };

        public static IEnumerable<string> PredefinedHorizontalTextScalingNames { get; } = PredefinedHorizontalTextScalingValues.Select(x => x.ToString());

        public static IEnumerable<double> PredefinedLineSpacingValues { get; } = new List<double>() { 1d, 1.2, 1.4, 1.5, 2d, 2.5, 3d };

        public static IEnumerable<string> PredefinedLineSpacingNames { get; } = PredefinedLineSpacingValues.Select(x => x.ToString());

        public static IEnumerable<int> PredefinedParagraphSpacingValues { get; } = new List<int>() { 0, 5, 10, 15, 20, 30, 40, 50, 100 };

        public static IEnumerable<string> PredefinedParagraphSpacingNames { get; } = PredefinedParagraphSpacingValues.Select(x => x.ToString());

        /// <summary>
        /// Only Enter commits typed text. It passes the combo box, its Text property and the
        /// current Editor, uncast, to FontControl.UpdateSource; other keys leave the typed text
        /// pending.
        /// </summary>
        private void OnComboBoxPreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                FontControl.UpdateSource((ComboBox)sender, ComboBox.TextProperty, Editor);
            }
        }

        /// <summary>
        /// Skips changes made while the combo box lacks keyboard focus, and cleared selections
        /// where the index is -1.
        /// </summary>
        private void OnComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var comboBox = (ComboBox)sender;
            if (!comboBox.IsKeyboardFocusWithin || comboBox.SelectedIndex < 0)
            {
                return;
            }

            // The drop-down state is captured now, before the deferred action runs, because the
            // combo box may close it while handling the same input.
            var isOpen = comboBox.IsDropDownOpen;
            // BeginInvoke queues the check until the current input has been processed. For
            // example, if the list was open and Enter closes it, isOpen is true and IsDropDownOpen
            // is now false, so the text is committed; arrowing through an open list commits
            // nothing.
            this.Dispatcher.BeginInvoke(
                new System.Action(
                    () =>
                    {
                        TextBlockEditor textEditor = null;
                        // SelectedIndex is modified by keyboard input on the displayed combobox item,
                        // which doesn't close the drop menu.
                        if (isOpen && !comboBox.IsDropDownOpen)
                        {
                            textEditor = this.Editor as TextBlockEditor;
                            FontControl.UpdateSource((ComboBox)sender, ComboBox.TextProperty, textEditor);
                        }

                        return;
                    }));
        }

        /// <summary>
        /// Handled is set before Align, so the command counts as handled even when Align reports an
        /// error.
        /// </summary>
        private void OnAlignLeft(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            this.Align(TextAlign.Left);
        }

        private void OnAlignRight(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            this.Align(TextAlign.Right);
        }

        private void OnAlignCenter(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            this.Align(TextAlign.Center);
        }

        /// <summary>
        /// Does nothing unless Editor is a TextBlockEditor, the same condition that
        /// CanExecuteTextPropertiesCommand uses to enable these commands.
        /// </summary>
        private void Align(TextAlign alignment)
        {
            if (this.Editor is TextBlockEditor textBlockEditor)
            {
                try
                {
                    textBlockEditor.TextAlign = alignment;
                }
                catch (Exception ex)
                {
                    PDFApplication.HandleError(ex, true);
                }
            }
        }

        private void CanExecuteTextPropertiesCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.Editor is TextBlockEditor;
            e.Handled = true;
        }
    }
}
