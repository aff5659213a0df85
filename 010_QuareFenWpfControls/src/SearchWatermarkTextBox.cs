/*
 * Adds a watermark and a clear button to a TextBox. A visual state in the WatermarkStates group
 * shows the watermark only while the text is empty and keyboard focus is outside the control. That
 * state is recomputed after template application, on load, on text changes and when focus is
 * gained or lost. The clear button runs the optional ClearCommand, empties the text and refocuses
 * the box.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;

namespace QuareFen.Wpf.Controls
{
    [TemplatePart(Name = PartClearButton, Type = typeof(ButtonBase))]
    [TemplateVisualState(GroupName = "WatermarkStates", Name = WatermarkVisibleState)]
    [TemplateVisualState(GroupName = "WatermarkStates", Name = WatermarkHiddenState)]
    public class SearchWatermarkTextBox : TextBox
    {
        private const string PartClearButton = "PART_ClearButton";
        private const string WatermarkVisibleState = "WatermarkVisible";
        private const string WatermarkHiddenState = "WatermarkHidden";

        private ButtonBase clearButton;
        /// <summary>
        /// Guards UpdateWatermarkState: before a template exists there are no visual states to go
        /// to, so calls are ignored until OnApplyTemplate sets this.
        /// </summary>
        private bool templateApplied;

        public SearchWatermarkTextBox()
        {
            Loaded += (_, _) => UpdateWatermarkState();
        }

        public static readonly DependencyProperty WatermarkContentProperty =
            DependencyProperty.Register(
                nameof(WatermarkContent),
                typeof(object),
                typeof(SearchWatermarkTextBox),
                new PropertyMetadata(null));

        public object WatermarkContent
        {
            get => GetValue(WatermarkContentProperty);
            set => SetValue(WatermarkContentProperty, value);
        }

        public static readonly DependencyProperty ClearCommandProperty =
            DependencyProperty.Register(
                nameof(ClearCommand),
                typeof(ICommand),
                typeof(SearchWatermarkTextBox),
                new PropertyMetadata(null));

        public ICommand ClearCommand
        {
            get => (ICommand)GetValue(ClearCommandProperty);
            set => SetValue(ClearCommandProperty, value);
        }

        public static readonly DependencyProperty ClearCommandParameterProperty =
        DependencyProperty.Register(
        "ClearCommandParameter",
        typeof(object),
        typeof(SearchWatermarkTextBox),
        new PropertyMetadata(null));

        public object ClearCommandParameter
        {
            get => GetValue(ClearCommandParameterProperty);
            set => SetValue(ClearCommandParameterProperty, value);
        }

        public override void OnApplyTemplate()
        {
            // Detaching from the previous template's button before looking up the new one keeps a
            // re-templated control from holding handlers on the old part or subscribing twice.
            if (clearButton != null)
            {
                clearButton.Click -= OnClearButtonClick;
            }

            base.OnApplyTemplate();

            clearButton = GetTemplateChild(PartClearButton) as ButtonBase;

            if (clearButton != null)
            {
                clearButton.Click += OnClearButtonClick;
            }

            templateApplied = true;
            UpdateWatermarkState();
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            UpdateWatermarkState();
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            UpdateWatermarkState();
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            UpdateWatermarkState();
        }

        private void OnClearButtonClick(object sender, RoutedEventArgs e)
        {
            var command = ClearCommand;
            var parameter = ClearCommandParameter;

            // The command is skipped when unset or when CanExecute rejects the parameter, but the
            // text is cleared either way.
            if (command != null && command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }

            // SetCurrentValue changes Text without replacing an existing binding on it with a
            // local value.
            SetCurrentValue(TextProperty, string.Empty);
            Focus();
        }

        private void UpdateWatermarkState()
        {
            if (!templateApplied)
            {
                return;
            }

            // Example: empty text with focus elsewhere gives WatermarkVisible; typing one
            // character or focusing the box gives WatermarkHidden.
            var showWatermark = string.IsNullOrEmpty(Text) && !IsKeyboardFocusWithin;

            // The final true asks for any transitions defined in the template to play.
            VisualStateManager.GoToState(
                this,
                showWatermark ? WatermarkVisibleState : WatermarkHiddenState,
                true);
        }
    }
}
