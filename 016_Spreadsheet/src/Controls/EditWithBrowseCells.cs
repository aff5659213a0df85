/*
 * A templated WPF control that edits text through a TextBox taken from its control template, with
 * bindable properties for text, watermark, a browse command and browse state. OnApplyTemplate is
 * where the control becomes live. It stores the template's TextBox and makes Ctrl+Backspace in it
 * run the go-to-selected-cell command against the current shape editor's view. It also binds F4 on
 * the control to cycling formula references through the interop library. Code that touches txtBox
 * depends on that call having run first, since the field stays null until then.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ExcelApp;
using Spreadsheet.ViewModels;

namespace Spreadsheet.Controls
{
    public class EditWithBrowseCells : Control
    {
        /// <summary>
        /// Starts as an empty string and binds two-way unless a binding says otherwise, so edits
        /// flow back to the bound source.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text",
                                        typeof(string),
                                        typeof(EditWithBrowseCells),
                                        new FrameworkPropertyMetadata(String.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty WatermarkContentProperty =
            DependencyProperty.Register("WatermarkContent",
                                        typeof(Object),
                                        typeof(EditWithBrowseCells),
                                        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty BrowseCommandProperty =
            DependencyProperty.Register("BrowseCommand",
                                        typeof(ICommand),
                                        typeof(EditWithBrowseCells),
                                        new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Starts false and binds two-way by default, so a binding can both read and set it.
        /// </summary>
        public static readonly DependencyProperty InBrowseProperty =
            DependencyProperty.Register("InBrowse",
                                        typeof(bool),
                                        typeof(EditWithBrowseCells),
                                        new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Starts true, and uses plain PropertyMetadata, so bindings to it are one-way unless the
        /// binding asks otherwise.
        /// </summary>
        public static readonly DependencyProperty IsBrowseButtonVisibleProperty =
            DependencyProperty.Register("IsBrowseButtonVisible",
                typeof(bool),
                typeof(EditWithBrowseCells),
                new PropertyMetadata(true));

        /// <summary>
        /// Holds the template's TextBox; it is null until OnApplyTemplate runs.
        /// </summary>
        internal TextBox txtBox;

        public static readonly DependencyProperty SelectAllTextProperty =
            DependencyProperty.Register("SelectAllText",
                                        typeof(bool),
                                        typeof(EditWithBrowseCells),
                                        new PropertyMetadata(false));

        public bool SelectAllText
        {
            get { return (bool)GetValue(SelectAllTextProperty); }
            set { SetValue(SelectAllTextProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public Object WatermarkContent
        {
            get { return GetValue(WatermarkContentProperty); }
            set { SetValue(WatermarkContentProperty, value); }
        }

        public ICommand BrowseCommand
        {
            get { return (ICommand)GetValue(BrowseCommandProperty); }
            set { SetValue(BrowseCommandProperty, value); }
        }

        public bool InBrowse
        {
            get { return (bool)GetValue(InBrowseProperty); }
            set { SetValue(InBrowseProperty, value); }
        }

        public bool IsBrowseButtonVisible
        {
            get { return (bool)GetValue(IsBrowseButtonVisibleProperty); }
            set { SetValue(IsBrowseButtonVisibleProperty, value); }
        }

        static EditWithBrowseCells()
        {
            // Points the default style lookup at this type, so the control takes its template from
            // the style keyed by EditWithBrowseCells rather than the one for Control.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(EditWithBrowseCells), new System.Windows.FrameworkPropertyMetadata(typeof(EditWithBrowseCells)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The template must contain a part named txtBox: when it is absent,
            // GetRequiredTemplateChild yields null and the subscription on the next line throws.
            txtBox = GetRequiredTemplateChild<TextBox>("txtBox");
            txtBox.PreviewKeyDown += TxtBox_PreviewKeyDown;

            // F4 raises the cycle command while focus is inside the control, and the binding below
            // routes that command to DoCycleRefs.
            this.InputBindings.Add(new KeyBinding(ExcelApp.ExcelCommands.CycleFormulaRelAbsValues, Key.F4, ModifierKeys.None));
            this.CommandBindings.Add(new CommandBinding(ExcelApp.ExcelCommands.CycleFormulaRelAbsValues,
                new ExecutedRoutedEventHandler(DoCycleRefs)));
        }

        private T GetRequiredTemplateChild<T>(String childName) where T : DependencyObject
        {
            // Casts with (T), so a child of another type throws InvalidCastException, while a
            // missing child comes back as null.
            return (T)GetTemplateChild(childName);
        }

        private static void SelectionStartPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as EditWithBrowseCells).txtBox.SelectionStart = (int)e.NewValue;
        }

        private static void SelectionLengthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as EditWithBrowseCells).txtBox.SelectionLength = (int)e.NewValue;
        }

        private void TxtBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only Ctrl+Backspace is handled; plain Backspace and every other key fall through to
            // the TextBox.
            if (e.Key == Key.Back)
            {
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    // Marking the key handled keeps the TextBox from acting on it; when no shape
                    // editor exists, el is null and the command still runs with a null target.
                    e.Handled = true;
                    var el = ViewModelsFactory.SelectionViewModel.ExcelShapeEditor?.ExcelView;
                    ExcelCommands.GotoSelectedCell.Execute(null, el);
                }
            }
        }

        private void DoCycleRefs(Object sender, ExecutedRoutedEventArgs e)
        {
            // The library works with start and end offsets rather than a length: a selection at 3
            // with length 2 goes in as 3 and 5, and the Select call turns the returned pair back
            // into a length.
            var selStart = txtBox.SelectionStart;
            var selEnd = selStart + txtBox.SelectionLength;
            // May move both offsets through ref, so the selection can follow the rewritten
            // reference text.
            var strFormula = ExcelLibInterop.ExcelLib.CycleFormulaAbsRelValues(txtBox.Text, ref selStart, ref selEnd);
            // When the formula comes back unchanged, the text and selection are left alone.
            if (strFormula != txtBox.Text)
            {
                var tb = txtBox;
                // BeginChange and EndChange group the text replacement and the reselection into
                // one change block, so they undo as a single step.
                tb.BeginChange();
                try
                {
                    txtBox.Text = strFormula;
                    txtBox.Select(selStart, selEnd - selStart);
                    tb.EndChange();
                }
                catch (Exception ex)
                {
                    // Failures are logged under the method name and then rethrown, so callers
                    // still see the original exception.
                    ChangeBlockLog.Exception(ex, "DoCycleRefs");
                    throw;
                }
            }
        }
    }
}
