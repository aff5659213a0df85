/*
 * Extends TextBox with a watermark shown while the box is empty and with CurrentText, a bindable
 * mirror of Text kept in sync in both directions. The isTextPropertiesChanging flag stops each
 * copy from echoing back. textPreInitValue carries a CurrentText assigned before initialization
 * into Text at EndInit. Watermark visibility is recomputed from CurrentText, the focus state and
 * WatermarkBehavior on load, on text and CurrentText changes, and on focus loss. Each change of
 * IsWatermarkVisible moves the control to the WatermarkVisible or WatermarkHidden visual state.
 * Gaining focus can also hide the watermark and, depending on SelectionOnFocus, select all text.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MiraLor.Controls
{
    [TemplatePart(Name = WATERMARKVISUALELEMENT, Type = typeof(ContentPresenter))]
    public class WatermarkTextBox : TextBox
    {
        private const string WATERMARKHIDDENSTATE = "WatermarkHidden";
        private const string WATERMARKVISIBLESTATE = "WatermarkVisible";
        private const string WATERMARKVISUALELEMENT = "WatermarkVisualElement";

        /// <summary>
        /// Set while one of Text and CurrentText is being copied into the other, so the resulting
        /// change callback does not copy the value back.
        /// </summary>
        private bool isTextPropertiesChanging = false;
        /// <summary>
        /// Holds the latest CurrentText so that EndInit can push a value assigned before
        /// initialization into Text.
        /// </summary>
        private string textPreInitValue = string.Empty;

        public WatermarkTextBox()
        {
            GotFocus += new RoutedEventHandler(OnGotFocus);
            LostFocus += new RoutedEventHandler(OnLostFocus);
            Loaded += new RoutedEventHandler(OnLoaded);
            TextChanged += new TextChangedEventHandler(OnTextChanged);

            // handledEventsToo is true because TextBox handles MouseLeftButtonDown itself, so a
            // plain subscription would not see the click.
            AddHandler(MouseLeftButtonDownEvent,
                new MouseButtonEventHandler(OnMouseLeftButtonDown), true);
        }

        public object WatermarkContent
        {
            get { return GetValue(WatermarkContentProperty); }
            set { SetValue(WatermarkContentProperty, value); }
        }

        public static readonly DependencyProperty WatermarkContentProperty =
            DependencyProperty.Register("WatermarkContent", typeof(object),
            typeof(WatermarkTextBox), null);

        public bool IsWatermarkVisible
        {
            get { return ((bool)GetValue(IsWatermarkVisibleProperty)); }
            // Only this class can set the value, through the read-only property key.
            private set { SetValue(IsWatermarkVisiblePropertyKey, value); }
        }

        private static readonly DependencyPropertyKey IsWatermarkVisiblePropertyKey =
                    DependencyProperty.RegisterReadOnly("IsWatermarkVisible", typeof(bool),
                    typeof(WatermarkTextBox),
                    new PropertyMetadata(OnIsWatermarkVisibleChanged));

        public static readonly DependencyProperty IsWatermarkVisibleProperty =
            IsWatermarkVisiblePropertyKey.DependencyProperty;

        public WatermarkBehavior WatermarkBehavior
        {
            get { return (WatermarkBehavior)GetValue(WatermarkBehaviorProperty); }
            set { SetValue(WatermarkBehaviorProperty, value); }
        }

        public static readonly DependencyProperty WatermarkBehaviorProperty =
            DependencyProperty.Register("WatermarkBehavior", typeof(WatermarkBehavior),
            typeof(WatermarkTextBox),
            new PropertyMetadata(WatermarkBehavior.HiddenWhenFocused));

        public SelectionOnFocus SelectionOnFocus
        {
            get { return (SelectionOnFocus)GetValue(SelectionOnFocusProperty); }
            set { SetValue(SelectionOnFocusProperty, value); }
        }

        public static readonly DependencyProperty SelectionOnFocusProperty =
            DependencyProperty.Register("SelectionOnFocus", typeof(SelectionOnFocus),
            typeof(WatermarkTextBox), null);

        public string CurrentText
        {
            get { return (string)GetValue(CurrentTextProperty); }
            // SetCurrentValue changes the value without replacing a binding on CurrentText, so a
            // two-way binding keeps working when the box writes typed text back.
            set { SetCurrentValue(CurrentTextProperty, value); }
        }

        public static readonly DependencyProperty CurrentTextProperty =
            DependencyProperty.Register("CurrentText", typeof(string), typeof(WatermarkTextBox),
                new PropertyMetadata(string.Empty, OnCurrentTextChanged));

        public DataTemplate WatermarkTemplate
        {
            get { return (DataTemplate)GetValue(WatermarkTemplateProperty); }
            set { SetValue(WatermarkTemplateProperty, value); }
        }

        public static readonly DependencyProperty WatermarkTemplateProperty =
            DependencyProperty.Register("WatermarkTemplate", typeof(DataTemplate),
            typeof(WatermarkTextBox), null);

        public override void EndInit()
        {
            base.EndInit();
            // Example: a CurrentText of "abc" set in XAML before initialization is only recorded
            // by the change callback; here Text becomes "abc".
            if (textPreInitValue != Text)
            {
                SetCurrentValue(TextProperty, textPreInitValue);
            }
        }

        private static void OnIsWatermarkVisibleChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            ((WatermarkTextBox)d).UpdateVisualState(true);
        }

        private static void OnCurrentTextChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            WatermarkTextBox watermarkTextBox = d as WatermarkTextBox;

            if (watermarkTextBox != null)
            {
                if (!watermarkTextBox.IsInitialized)
                {
                    watermarkTextBox.textPreInitValue = watermarkTextBox.CurrentText;
                }

                // A null CurrentText is ignored entirely, and Text and the watermark keep their
                // previous state. The block is also skipped when the change came from
                // UpdateCurrentText, which already holds the flag, so Text is not written back to
                // itself.
                if (watermarkTextBox.CurrentText != null && !watermarkTextBox.isTextPropertiesChanging)
                {
                    // Before initialization Text is not touched, and EndInit applies the recorded
                    // value instead.
                    if (watermarkTextBox.IsInitialized)
                    {
                        watermarkTextBox.isTextPropertiesChanging = true;

                        try
                        {
                            watermarkTextBox.SetCurrentValue(TextBox.TextProperty, watermarkTextBox.CurrentText);
                        }
                        finally
                        {
                            watermarkTextBox.isTextPropertiesChanging = false;
                        }
                    }

                    watermarkTextBox.textPreInitValue = watermarkTextBox.CurrentText;

                    watermarkTextBox.UpdateWatermarkVisibility();
                }
            }
        }

        private void OnMouseLeftButtonDown(object sender, MouseEventArgs e)
        {
            if (WatermarkBehavior == WatermarkBehavior.HideOnClick)
            {
                IsWatermarkVisible = false;
            }
        }

        private bool GetIsFocused()
        {
            var focusedElement = FocusManager.GetFocusedElement(FocusManager.GetFocusScope(this)) as UIElement;

            // Focus on an element inside the template, and not only on the box itself, counts as
            // focused.
            return focusedElement != null && (focusedElement == this || IsAncestorOf(focusedElement));
        }

        private void UpdateCurrentText()
        {
            if (!isTextPropertiesChanging)
            {
                // The flag makes OnCurrentTextChanged skip writing back to Text for this update,
                // and finally clears it even if the setter throws.
                isTextPropertiesChanging = true;
                try
                {
                    CurrentText = Text;
                }
                finally
                {
                    isTextPropertiesChanging = false;
                }
            }
        }

        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
            if (WatermarkBehavior == WatermarkBehavior.HiddenWhenFocused)
            {
                IsWatermarkVisible = false;
            }

            // Selection is deferred to a later dispatcher pass instead of being done inside the
            // focus event.
            Dispatcher.BeginInvoke(UpdateSelection);
        }

        private void OnLostFocus(object sender, RoutedEventArgs e)
        {
            UpdateWatermarkVisibility();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            UpdateCurrentText();
            UpdateWatermarkVisibility();
            // Called directly because the change callback only runs when IsWatermarkVisible
            // actually changes, and the initial state must still be applied.
            UpdateVisualState(true);
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateCurrentText();
            UpdateWatermarkVisibility();
        }

        private void UpdateWatermarkVisibility()
        {
            if (WatermarkBehavior == WatermarkBehavior.HiddenWhenFocused)
            {
                // Example: empty text while focused gives false, and on LostFocus the same check
                // gives true, so the watermark returns.
                IsWatermarkVisible = string.IsNullOrEmpty(CurrentText) && !GetIsFocused();
            }
            else
            {
                // Other behaviors depend only on emptiness, so a watermark hidden by a click
                // reappears on the next text change or focus loss if the box is still empty.
                IsWatermarkVisible = string.IsNullOrEmpty(CurrentText);
            }
        }

        private void UpdateVisualState(bool useTransitions)
        {
            if (IsWatermarkVisible)
            {
                VisualStateManager.GoToState(this, WATERMARKVISIBLESTATE, useTransitions);
            }
            else
            {
                VisualStateManager.GoToState(this, WATERMARKHIDDENSTATE, useTransitions);
            }
        }

        private void UpdateSelection()
        {
            // Only SelectAll acts; any other value leaves the caret where the focus change put it.
            switch (SelectionOnFocus)
            {
                case SelectionOnFocus.SelectAll:
                    SelectAll();
                    break;
                default:
                    break;
            }
        }
    }
}
