using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MiraLor
{
    /// <summary>
    /// An editable ribbon combo box that holds a formatted numeric value.
    /// </summary>
    public partial class MSRibbonComboBox : ComboBox
    {
        /// <summary>
        /// Value Dependency Property.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(float), typeof(MSRibbonComboBox),
                                        new FrameworkPropertyMetadata(0f, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, ValuePropertyChanged));

        /// <summary>
        /// MinValue Dependency Property.
        /// </summary>
        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register("MinValue", typeof(float?), typeof(MSRibbonComboBox),
                                        new FrameworkPropertyMetadata());

        /// <summary>
        /// MaxValue Dependency Property.
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register("MaxValue", typeof(float?), typeof(MSRibbonComboBox),
                                        new FrameworkPropertyMetadata());

        /// <summary>
        /// ValueFormat Dependency Property.
        /// </summary>
        public static readonly DependencyProperty ValueFormatProperty =
            DependencyProperty.Register("ValueFormat", typeof(string), typeof(MSRibbonComboBox),
                                        new FrameworkPropertyMetadata("{0:0.##}", FrameworkPropertyMetadataOptions.None, ValueFormatPropertyChanged));

        /// <summary>
        /// AvoidRestoreFocusToMainWindow Dependency Property.
        /// </summary>
        public static readonly DependencyProperty AvoidRestoreFocusToMainWindowProperty =
            DependencyProperty.Register("AvoidRestoreFocusToMainWindow", typeof(bool), typeof(MSRibbonComboBox),
                                        new PropertyMetadata(false));

        /// <summary>
        /// Gets or sets the AvoidRestoreFocusToMainWindow value.
        /// </summary>
        public bool AvoidRestoreFocusToMainWindow
        {
            get { return (bool)GetValue(AvoidRestoreFocusToMainWindowProperty); }
            set { SetValue(AvoidRestoreFocusToMainWindowProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Value.
        /// </summary>
        public float Value
        {
            get { return (float)GetValue(ValueProperty); }
            // Bindings on Value are two-way by default, so every commit also updates the bound
            // source.
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Value format.
        /// </summary>
        public string ValueFormat
        {
            // This is a composite format with one placeholder. The default "{0:0.##}" keeps at
            // most two decimals, so 3.14159 shows as "3.14" and 2 shows as "2".
            get { return (string)GetValue(ValueFormatProperty); }
            set { SetValue(ValueFormatProperty, value); }
        }

        /// <summary>
        /// Gets or sets the minimum Value.
        /// </summary>
        public float? MinValue
        {
            // Null by default. CommitChange clamps only when both MinValue and MaxValue are set,
            // so a single limit is not applied.
            get { return (float?)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        /// <summary>
        /// Gets or sets the maximum Value.
        /// </summary>
        public float? MaxValue
        {
            get { return (float?)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MSRibbonComboBox"/> class.
        /// </summary>
        public MSRibbonComboBox()
        {
            InitializeComponent();
        }

        #region Overrides and event handlers
        /// <summary>
        /// Commits the typed text when Enter is pressed in the editable text box.
        /// </summary>
        /// <param name="e">The key event data.</param>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // The Enter key commits the typed value and updates the Value property
            if (e.Key == Key.Enter)
            {
                // If the text has been changed but not committed yet
                if (!string.Equals(Text, string.Format(ValueFormat, Value)))
                {
                    var editableText = this.FindChild<TextBox>("PART_EditableTextBox");
                    // Enter is taken over only while the editable text box holds keyboard focus;
                    // otherwise it goes on to the base ComboBox.
                    if (editableText?.IsKeyboardFocusWithin == true)
                    {
                        CommitChange();
                        // Closing the list raises DropDownClosed, which commits again from the
                        // text just written.
                        if (IsDropDownOpen)
                        {
                            IsDropDownOpen = false;
                        }

                        // Focusing the main window takes keyboard focus out of the text box.
                        // Setting AvoidRestoreFocusToMainWindow keeps it here.
                        if (!AvoidRestoreFocusToMainWindow)
                        {
                            Application.Current.MainWindow.Focus();
                        }

                        // Marking the event handled and skipping the base call stops the ComboBox
                        // from also acting on this Enter.
                        e.Handled = true;
                        return;
                    }
                }
            }

            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// Keeps the shown text in step with Value when it is set from code or through a binding.
        /// </summary>
        private static void ValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != e.OldValue)
            {
                (d as MSRibbonComboBox)?.SetText((float)e.NewValue);
            }
        }

        private static void ValueFormatPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != e.OldValue)
            {
                MSRibbonComboBox combo = d as MSRibbonComboBox;
                combo?.SetText(combo.Value);
            }
        }

        private void ComboPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The Escape key restores the text of the current Value
            if (e.Key == Key.Escape)
            {
                // Escape is not marked handled, so the ComboBox still processes it afterwards.
                SetText(Value);
            }
        }

        private void CommitChange()
        {
            // Try parse with current culture
            float newValue;
            if (float.TryParse(Text, out newValue))
            {
                // Clamp between min and max
                if (MinValue != null)
                {
                    if (MaxValue != null)
                    {
                        newValue = newValue.Clamp(MinValue.Value, MaxValue.Value);
                    }
                }

                Value = newValue;
                // Setting Value rewrites the text only through its change callback, which does not
                // run when the number is unchanged. Typing "2.50" while Value is 2.5 relies on
                // this call to show "2.5".
                SetText(Value);
            }
            else
            {
                // If the input is invalid, revert to the previous value
                SetText(Value);
            }
        }

        // Commits the typed value when the drop-down closes
        private void ComboDropDownClosed(object sender, EventArgs e)
        {
            if (!AvoidRestoreFocusToMainWindow)
            {
                Application.Current.MainWindow.Focus();
            }

            CommitChange();
        }
        #endregion

        #region Private Methods
        private void SetText(float value)
        {
            // Round the value for limited decimal digits
            var txt = string.Format(ValueFormat, value);
            // SelectedItem becomes null when no item's text matches the formatted string exactly.
            SelectedItem = Items.Cast<object>()
                .Where(item => string.Compare(item.ToString(), txt) == 0)
                .FirstOrDefault();
            // Set after the selection, since selecting an item also rewrites Text in an editable
            // combo box.
            Text = txt;
        }
        #endregion
    }
}
