/*
 * Implements a WPF spin box for a nullable decimal, shown in an inner TextBox and changed by
 * typing, up/down buttons, arrow keys or the mouse wheel. Value is the public bound property and
 * ValueText mirrors it for the TextBox binding. Because ValueText is coerced into
 * Minimum..Maximum, an out-of-range Value is pulled back into range through the two change
 * callbacks. Each step goes through OnOperateAction, which first pushes pending text into
 * ValueText, then computes the step in display units via ValueConverter and selects the text.
 * Commit runs CommitChange on key release, button mouse-up and unfocused text updates.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Binding = System.Windows.Data.Binding;

namespace MiraLor;

/// <summary>
/// Interaction logic for NumericUpDownCrtl.xaml
/// </summary>
public partial class NumericUpDownCrtl
{
    #region Events
    /// <summary>
    /// Bubbles, and is raised from ValueChangedCallback on every Value change, including
    /// programmatic sets and range clamping.
    /// </summary>
    public static readonly RoutedEvent ValueChangedEvent =
    EventManager.RegisterRoutedEvent(
      "ValueChanged",
    RoutingStrategy.Bubble,
    typeof(RoutedEventHandler),
    typeof(NumericUpDownCrtl));


    public event RoutedEventHandler ValueChanged
    {
        add { AddHandler(ValueChangedEvent, value); }
        remove { RemoveHandler(ValueChangedEvent, value); }
    }
    #endregion

    #region Dependency properties
    /// <summary>
    /// Its change callback attaches or detaches the wheel-stepping handler on the inner TextBox.
    /// </summary>
    public static readonly DependencyProperty IgnoreScrollProperty =
      DependencyProperty.Register(
        "IgnoreScroll",
        typeof(bool),
        typeof(NumericUpDownCrtl),
        new PropertyMetadata(IgnoreScrollChangedCallback));

    /// <summary>
    /// When true, pressing Enter pushes the typed text to ValueText and a later key-up runs
    /// CommitChange.
    /// </summary>
    public static readonly DependencyProperty UpdateOnEnterProperty =
      DependencyProperty.Register(
        "UpdateOnEnter",
        typeof(bool),
        typeof(NumericUpDownCrtl),
        new PropertyMetadata(false));

    public static readonly DependencyProperty UpdateOnLostFocusProperty =
    DependencyProperty.Register(
    "UpdateOnLostFocus",
    typeof(bool),
    typeof(NumericUpDownCrtl));

    /// <summary>
    /// Decides whether Enter stays handled after UpdateOnEnter processing; false lets the key go on
    /// to other handlers.
    /// </summary>
    public static readonly DependencyProperty HandleEnterProperty =
      DependencyProperty.Register(
        "HandleEnter",
        typeof(bool),
        typeof(NumericUpDownCrtl),
        new PropertyMetadata(true));

    /// <summary>
    /// Null leaves the inner TextBox MaxLength as it was; it does not reset it.
    /// </summary>
    public static readonly DependencyProperty MaxLengthProperty =
      DependencyProperty.Register(
        "MaxLength",
        typeof(int?),
        typeof(NumericUpDownCrtl),
        new PropertyMetadata(null, MaxLengthChangedCallback));

    /// <summary>
    /// Hides the inherited Foreground so a non-null brush is copied onto the inner TextBox only.
    /// </summary>
    public static readonly DependencyProperty ForegroundProperty =
      DependencyProperty.Register(
        "Foreground",
        typeof(Brush),
        typeof(NumericUpDownCrtl),
        new PropertyMetadata(null, ForegroundChangedCallback));

 	public static readonly DependencyProperty UpdateOnMeasureUnitChangedProperty =
        DependencyProperty.Register(
          "UpdateOnMeasureUnitChanged",
          typeof(bool),
          typeof(NumericUpDownCrtl));
    #endregion

    #region Dependency properties backers

    private static readonly DependencyProperty MaximumProperty =
      DependencyProperty.Register(
        "Maximum",
        typeof(decimal),
        typeof(NumericUpDownCrtl),
        new PropertyMetadata(79228162514264337593543950.335m, MaximumChangedCallback));

    private static readonly DependencyProperty MinimumProperty =
      DependencyProperty.Register(
        "Minimum",
        typeof(decimal),
        typeof(NumericUpDownCrtl),
        new PropertyMetadata(0m, MinimumChangedCallback));

    /// <summary>
    /// BindsTwoWayByDefault makes a plain XAML binding to Value write user edits back to the
    /// source.
    /// </summary>
    public static readonly DependencyProperty ValueProperty =
      DependencyProperty.Register(
        "Value",
        typeof(decimal?),
        typeof(NumericUpDownCrtl),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
            ValueChangedCallback));

    /// <summary>
    /// Mirror of Value that the TextBox Text binds to; its coercion keeps it within
    /// Minimum..Maximum.
    /// </summary>
    private static readonly DependencyProperty ValueTextProperty =
        DependencyProperty.Register(
            "ValueText",
            typeof(decimal?),
            typeof(NumericUpDownCrtl),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                ValueTextChangedCallback, CoerceValueChangeCallback));

    /// <summary>
    /// Changing it rebuilds the TextBox binding so the new converter is used for display and
    /// parsing.
    /// </summary>
    private static readonly DependencyProperty ValueConverterProperty =
      DependencyProperty.Register(
        "ValueConverter",
        typeof(IValueConverter),
        typeof(NumericUpDownCrtl),
        new PropertyMetadata(null, ValueConverterChangedCallback));

    private static readonly DependencyProperty StepProperty =
        DependencyProperty.Register(
            "Step",
            typeof(decimal?),
            typeof(NumericUpDownCrtl),
            new PropertyMetadata(null));

    private static readonly DependencyProperty TextAlignmentProperty =
    DependencyProperty.Register(
    "TextAlignment",
    typeof(TextAlignment),
    typeof(NumericUpDownCrtl),
    new PropertyMetadata(TextAlignment.Left,
TextAlignmentChangedCallback));

    /// <summary>
    /// Registered as attached but read and written here through SetValue on the control itself.
    /// </summary>
    private static readonly DependencyProperty CommitChangeProperty =
      DependencyProperty.RegisterAttached(
        "CommitChange",
        typeof(ICommand),
        typeof(NumericUpDownCrtl));

    /// <summary>
    /// Read as a display-unit value when Value is null, so the first up step starts from it.
    /// </summary>
    private static readonly DependencyProperty StartValueIfNullProperty = DependencyProperty.Register(
        "StartValueIfNull",
        typeof(decimal?),
        typeof(NumericUpDownCrtl),
        new PropertyMetadata(null));

    /// <summary>
    /// When true, the first click into an unfocused TextBox selects all text instead of placing the
    /// caret.
    /// </summary>
    private static readonly DependencyProperty SelectAllOnMouseDownProperty = DependencyProperty.Register(
        "SelectAllOnMouseDown",
        typeof(bool),
        typeof(NumericUpDownCrtl),
        new PropertyMetadata(false));
    #endregion

    #region Constructor

    static NumericUpDownCrtl()
    {
        // Gives every instance of this control an 80-pixel default MinWidth.
        MinWidthProperty.OverrideMetadata(typeof(NumericUpDownCrtl), new FrameworkPropertyMetadata(80.0));
    }

    public NumericUpDownCrtl()
    {
        InitializeComponent();
        // Deferred through the dispatcher, so it runs after bindings set on this control by its
        // user are in place.
        SyncTextValueBindings();
        // Unloaded detaches the measure-unit handler; this puts it back when the control loads
        // again, but only if SyncTextValueBindings had enabled unit following.
        Loaded += (s, e) =>
        {
            if (_followsMeasureUnits)
            {
                MeasureUnitsManager.MeasureUnitChanged -= MeasureUnitsManager_MeasureUnitChanged;
                MeasureUnitsManager.MeasureUnitChanged += MeasureUnitsManager_MeasureUnitChanged;
            }
        };
        Unloaded += (s, e) => MeasureUnitsManager.MeasureUnitChanged -= MeasureUnitsManager_MeasureUnitChanged;
    }

    /// <summary>
    /// Set once SyncTextValueBindings finds both a Value binding and a Text binding; Loaded reads
    /// it.
    /// </summary>
    private bool _followsMeasureUnits;
    #endregion

    /// <summary>
    /// Focuses the TextBox before selecting, so the selection is visible and keyboard input goes
    /// there.
    /// </summary>
    public void SelectAll()
    {
        if (TextBox != null)
        {
            TextBox.Focus();
            TextBox.SelectAll();
        }
    }

    #region Properties

    /// <summary>
    /// Tells if the spin control should capture the Enter key
    /// </summary>
    public bool HandleEnter
    {
        get { return (bool)GetValue(HandleEnterProperty); }
        set { SetValue(HandleEnterProperty, value); }
    }

    /// <summary>
    /// The maximum value for the spin control
    /// </summary>
    public decimal Maximum
    {
        get { return (decimal)GetValue(MaximumProperty); }
        set { SetValue(MaximumProperty, value); }
    }

    /// <summary>
    /// The minimum value for the spin control
    /// </summary>
    public decimal Minimum
    {
        get { return (decimal)GetValue(MinimumProperty); }
        set { SetValue(MinimumProperty, value); }
    }

    /// <summary>
    /// The value for the spin control
    /// </summary>
    public virtual decimal? Value
    {
        get { return (decimal?)GetValue(ValueProperty); }
        set { SetValue(ValueProperty, value); }
    }

    /// <summary>
    /// The value for the spin control
    /// </summary>
    public decimal? ValueText
    {
        get { return (decimal?)GetValue(ValueTextProperty); }
        set { SetValue(ValueTextProperty, value); }
    }

    /// <summary>
    /// The value for the spin control
    /// </summary>
    public decimal? ValueInUnits
    {
        get
        {
            // The converter result is cast straight to decimal?, so it has to return a boxed
            // decimal.
            if (ValueConverter != null)
            {
                return Value == null
                    ? null
                    : (decimal?)ValueConverter.Convert(Value.Value, typeof(decimal), null, null);
            }

            return Value;
        }
        set
        {
            // Null bypasses ConvertBack and clears Value directly.
            if (ValueConverter != null)
            {
                if (value == null) Value = null;
                else
                {
                    Value =
                        (decimal?)
                            ValueConverter.ConvertBack(value.Value, typeof(decimal), null, null);
                }
            }
            else
            {
                Value = value;
            }
        }
    }

    /// <summary>
    /// The maximum value for the spin control
    /// </summary>
    public decimal MaximumInUnits
    {
        get
        {
            // Maximum is stored in underlying units; this converts it each time for comparison
            // with display-unit step results.
            return ValueConverter == null ? Maximum : (decimal)ValueConverter.Convert(Maximum, typeof(decimal), null, null);
        }
        set
        {
            Maximum = ValueConverter == null ? value : (decimal)ValueConverter.ConvertBack(value, typeof(decimal), null, null);
        }
    }

    /// <summary>
    /// The minimum value for the spin control
    /// </summary>
    public decimal MinimumInUnits
    {
        get
        {
            return ValueConverter == null ? Minimum : (decimal)ValueConverter.Convert(Minimum, typeof(decimal), null, null);
        }
        set
        {
            Minimum = ValueConverter == null ? value : (decimal)ValueConverter.ConvertBack(value, typeof(decimal), null, null);
        }
    }

    /// <summary>
    /// Converts between a user visible value and an underlying value
    /// </summary>
    public IValueConverter ValueConverter
    {
        get { return (IValueConverter)GetValue(ValueConverterProperty); }
        set { SetValue(ValueConverterProperty, value); }
    }

    /// <summary>
    /// The value of a single step in the spin control
    /// </summary>
    public decimal? Step
    {
        get { return (decimal?)GetValue(StepProperty); }
        set { SetValue(StepProperty, value); }
    }

    public decimal? StartValueIfNull
    {
        get { return (decimal?)GetValue(StartValueIfNullProperty); }
        set { SetValue(StartValueIfNullProperty, value); }
    }

    public bool SelectAllOnMouseDown
    {
        get { return (bool)GetValue(SelectAllOnMouseDownProperty); }
        set { SetValue(SelectAllOnMouseDownProperty, value); }
    }

    public decimal StepUnits
    {
        get
        {
            decimal? step = Step;

            // Only when no explicit Step is set does the converter affect the step. A
            // UnitConverter takes its step from the current display unit's
            // RoundingPrecisionDecimals times ten, and any other converter falls back to 1.
            if (step == null && ValueConverter != null)
            {
                if (ValueConverter is UnitConverter converter)
                {
                    return (decimal)(MeasureUnitsManager.UnitsCollection[(int)converter.UserDisplayValueType].RoundingPrecisionDecimals * 10F);
                }

                return 1M;
            }

            return step ?? 1M;
        }
        // kept this just for show properties 
        set { }
    }



    public bool UpdateOnEnter
    {
        get { return (bool)GetValue(UpdateOnEnterProperty); }
        set { SetValue(UpdateOnEnterProperty, value); }
    }

    public bool UpdateOnLostFocus
    {
        get { return (bool)GetValue(UpdateOnLostFocusProperty); }
        set { SetValue(UpdateOnLostFocusProperty, value); }
    }

    public int? MaxLength
    {
        get { return (int?)GetValue(MaxLengthProperty); }
        set { SetValue(MaxLengthProperty, value); }
    }

    public new Brush Foreground
    {
        get { return (Brush)GetValue(ForegroundProperty); }
        set { SetValue(ForegroundProperty, value); }
    }

    public TextAlignment TextAlignment
    {
        get { return (TextAlignment)GetValue(TextAlignmentProperty); }
        set { SetValue(TextAlignmentProperty, value); }
    }

    public ICommand CommitChange
    {
        get { return (ICommand)GetValue(CommitChangeProperty); }
        set { SetValue(CommitChangeProperty, value); }
    }

    public bool IgnoreScroll
    {
        get { return (bool)GetValue(IgnoreScrollProperty); }
        set { SetValue(IgnoreScrollProperty, value); }
    }

    public bool UpdateOnMeasureUnitChanged
    {
        get { return (bool)GetValue(UpdateOnMeasureUnitChangedProperty); }
        set { SetValue(UpdateOnMeasureUnitChangedProperty, value); }
    }

    private TextBox TextBox => this.TextBoxCtrl;

    #endregion

    #region Methods

    /// <summary>
    /// Returns the raw typed text, which may not yet have been pushed into ValueText.
    /// </summary>
    public string GetCurrentText()
    {
        return this.TextBoxCtrl.Text;
    }

    /// <summary>
    /// Only decimal values are clamped, so a null ValueText passes through unchanged.
    /// </summary>
    protected static object? CoerceValueChangeCallback(
    DependencyObject d,
      object? baseValue)
    {
        var numericControl = d as NumericUpDownCrtl;
        if (numericControl != null && baseValue is decimal decBaseValue)
        {
            // For Minimum 0 and Maximum 100, a base value of 150 comes back through Clamp as 100.
            var val = decBaseValue.Clamp(
              numericControl.Minimum, numericControl.Maximum);
            return val;
        }

        return baseValue;
    }

    /// <summary>
    /// Math.Round here uses banker's rounding, so value 7 with step 5 gives 1.4 rounded to 1, which
    /// is 5, and 2.5 with step 1 gives 2. A zero step makes the decimal division throw
    /// DivideByZeroException.
    /// </summary>
    protected static decimal RoundToStep(decimal value, decimal step)
    {
        return Math.Round(value / step) * step;
    }

    /// <summary>
    /// Virtual so a derived control can change stepping; the default routes through
    /// OnOperateAction.
    /// </summary>
    protected virtual void OnUpIncr()
    {
        this.OnOperateAction(UpIncr);
    }

    protected virtual void OnDownIncr()
    {
        this.OnOperateAction(DownIncr);
    }

    #endregion

    #region Event handling

    private static void ValueConverterChangedCallback(
DependencyObject d,
DependencyPropertyChangedEventArgs e)
    {
        if (d is NumericUpDownCrtl spinner)
        {
            // Rebinds Text to this control's ValueText with the current converter; a null
            // converter leaves the text and ValueText unconverted.
            Binding b = new Binding("ValueText");
            b.Source = spinner;
            b.Converter = spinner.ValueConverter;
            spinner.TextBoxCtrl.SetBinding(TextBox.TextProperty, b);
        }
    }

    /// <summary>
    /// The event is raised before ValueText is updated, so handlers still see the old ValueText.
    /// </summary>
    private static void ValueChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs args)
    {
        var valueArgs = new RoutedEventArgs(ValueChangedEvent);
        (d as UIElement)?.RaiseEvent(valueArgs);

        var numericUpDown = d as NumericUpDownCrtl;
        // Copying Value into ValueText triggers the coercion. Setting Value to 150 with Maximum
        // 100 coerces ValueText to 100, and ValueTextChangedCallback then writes 100 back into
        // Value.
        numericUpDown?.ValueText = numericUpDown.Value;
    }

    private static void ValueTextChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs args)
    {
        // The inequality check stops the Value and ValueText callbacks from re-entering each other
        // forever once both hold the same value.
        if (d is NumericUpDownCrtl uc && uc.Value != uc.ValueText)
        {
            uc.Value = uc.ValueText;
            // Written back so ValueText matches Value after Value has changed.
            uc.ValueText = uc.Value;

            // Covers text pushed from the TextBox after focus has left, such as a
            // LostFocus-triggered binding, which no key-up or mouse-up would commit.
            if (!uc.IsKeyboardFocusWithin && uc.UpdateOnLostFocus)
                uc.Commit();
        }
    }

    private static void TextAlignmentChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs args)
    {
        if (d is NumericUpDownCrtl uc && args.NewValue is TextAlignment)
            uc.TextBoxCtrl.TextAlignment = (TextAlignment)args.NewValue;
    }

    private static void MinimumChangedCallback(
      DependencyObject d,
      DependencyPropertyChangedEventArgs args)
    {
        var uc = (d as NumericUpDownCrtl);
        // A null Value makes these lifted comparisons false, so only the second branch can replace
        // null.
        if (uc.Value < uc.Minimum)
        {
            uc.Value = uc.Minimum;
        }
        // Raising Maximum here also fires MaximumChangedCallback. With Min 0, Max 10, Value 5 and
        // Minimum set to 20, Value becomes 20 and then Maximum becomes 20.
        if (uc.Minimum > uc.Maximum)
        {
            uc.Maximum = uc.Minimum;
            uc.Value = uc.Minimum;
        }
    }

    private static void MaximumChangedCallback(
      DependencyObject d,
      DependencyPropertyChangedEventArgs args)
    {
        var uc = (d as NumericUpDownCrtl);
        // Mirrors MinimumChangedCallback: lowering Maximum below Value pulls Value down, and
        // lowering it below Minimum drags Minimum and Value along.
        if (uc.Value > uc.Maximum)
        {
            uc.Value = uc.Maximum;
        }
        if (uc.Maximum < uc.Minimum)
        {
            uc.Value = uc.Maximum;
            uc.Minimum = uc.Maximum;
        }
    }

    private static void MaxLengthChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs args)
    {
        var numericUpDown = d as NumericUpDownCrtl;
        if (numericUpDown!.MaxLength != null)
        {
            numericUpDown.TextBoxCtrl.MaxLength = (int)numericUpDown.MaxLength!;
        }
    }

    private static void ForegroundChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs args)
    {
        var numericUpDown = d as NumericUpDownCrtl;
        if (numericUpDown!.Foreground != null)
        {
            numericUpDown.TextBoxCtrl.Foreground = numericUpDown.Foreground;
        }
    }

    private static void IgnoreScrollChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs args)
    {
        var numericUpDown = d as NumericUpDownCrtl;
        if (numericUpDown != null)
        {
            // Setting IgnoreScroll detaches the wheel stepping handler; clearing it attaches it
            // again.
            numericUpDown.TextBoxCtrl.PreviewMouseWheel -= numericUpDown.TextBoxCtrl_PreviewMouseWheel;
            // Removing before adding ensures the handler is never attached twice.
            if (args.NewValue is bool ignore && !ignore)
                numericUpDown.TextBoxCtrl.PreviewMouseWheel += numericUpDown.TextBoxCtrl_PreviewMouseWheel;
        }
    }

    /// <summary>
    /// Clamps a Value that was assigned before the final Minimum and Maximum were known; a null
    /// Value is left as is.
    /// </summary>
    private void Root_Loaded(object sender, RoutedEventArgs e)
    {
        if (Value < Minimum)
        {
            Value = Minimum;
        }
        else if (Value > Maximum)
        {
            Value = Maximum;
        }
    }

    /// <summary>
    /// Works in display units. Value 3.7 with step 1 gives 4.7, rounded to 5, and null with no
    /// StartValueIfNull gives just the step.
    /// </summary>
    private void UpIncr()
    {
        decimal step = StepUnits;

        decimal? oldValue = ValueInUnits ?? StartValueIfNull;
        decimal newValue = step;
        if (oldValue != null)
        {
            newValue = RoundToStep(oldValue.Value + step, step);
        }

        // Strictly less, so a result equal to or past the maximum sets Value = Maximum in
        // underlying units. With Max 10, Value 9 and step 1 the result is Maximum directly,
        // without a converter round trip.
        if (newValue < MaximumInUnits)
        {
            ValueInUnits = newValue;
        }
        else if (Value != Maximum)
        {
            Value = Maximum;
        }
    }

    private void DownIncr()
    {
        decimal step = StepUnits;

        decimal? oldValue = ValueInUnits ?? StartValueIfNull;

        // Unlike UpIncr, a null value with no StartValueIfNull jumps straight to Minimum rather
        // than stepping.
        if (oldValue == null)
        {
            Value = Minimum;
        }
        else
        {
            // Value 5.3 with step 1 gives 4.3, rounded to 4, which is kept only if it is above
            // MinimumInUnits; otherwise Value becomes Minimum.
            decimal newValue = RoundToStep(oldValue.Value - step, step);

            if (newValue > MinimumInUnits)
            {
                ValueInUnits = newValue;
            }
            else if (Value != Minimum)
            {
                Value = Minimum;
            }
        }
    }

    private delegate void OperateAction();

    /// <summary>
    /// Wraps every step: flushes typed text, runs the action, moves focus to the control, then
    /// selects the whole text.
    /// </summary>
    private void OnOperateAction(OperateAction opAct)
    {
        // Without this push, a step would start from the last committed ValueText and drop what
        // the user just typed.
        if (TextBoxCtrl.IsFocused)
        {
            this.TextBoxCtrl.GetBindingExpression(TextBox.TextProperty).UpdateSource();
        }

        opAct();

        // Focusing the control forwards focus to the TextBox through Root_GotFocus, so SelectAll
        // below acts on a focused box.
        if (!TextBoxCtrl.IsFocused)
        {
            Focus();
        }

        this.TextBoxCtrl.SelectAll();
    }

    private void UpDown_UpClick(object sender, EventArgs e)
    {
        this.OnUpIncr();
    }

    private void UpDown_DownClick(object sender, EventArgs e)
    {
        this.OnDownIncr();
    }

    /// <summary>
    /// Arrow keys step on every key-down, including auto-repeat; committing waits for key-up in
    /// TextBoxCtrl_PreviewKeyUp.
    /// </summary>
    private void TextBoxCtrl_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        e.Handled = false;
        if (e.Key == Key.Up)
        {
            OnUpIncr();
            e.Handled = true;
        }
        else if (e.Key == Key.Down)
        {
            OnDownIncr();
            e.Handled = true;
        }
        else if (e.Key == Key.Enter && UpdateOnEnter)
        {
            // The empty action still flushes the typed text into ValueText and selects it, without
            // changing the value.
            OnOperateAction(delegate { });
            e.Handled = HandleEnter;
        }
    }


    /// <summary>
    /// A Delta of zero falls through to a down step.
    /// </summary>
    private void TextBoxCtrl_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        if (e.Delta > 0)
        {
            OnUpIncr();
            return;
        }
        OnDownIncr();
    }
    private void TextBoxCtrl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        this.TextBoxCtrl.SelectAll();
    }

    private void Root_GotFocus(object sender, RoutedEventArgs e)
    {
        TextBoxCtrl.Focus();
    }

    private void Root_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
        Keyboard.Focus(TextBoxCtrl);
    }

    #endregion
    /// <summary>
    /// Replaces the TextBox Text binding with a copy that keeps its path, converter and source but
    /// uses the UpdateSourceTrigger from the consumer's Value binding. Typed text then reaches
    /// ValueText on the same trigger the consumer picked for Value.
    /// </summary>
    private void SyncTextValueBindings()
    {
        Dispatcher.BeginInvoke(new Action(() =>
        {
            Binding sourceBinding = BindingOperations.GetBinding(this, ValueProperty);
            Binding? currentBinding = BindingOperations.GetBinding(TextBox, TextBox.TextProperty);

            // If Value is unbound or Text has no binding, nothing is replaced and unit following
            // stays off.
            if (sourceBinding != null && currentBinding != null)
            {
                Binding newBinding = new Binding
                {
                    Path = currentBinding.Path,
                    Converter = currentBinding.Converter
                };

                if (currentBinding.RelativeSource != null)
                {
                    newBinding.RelativeSource = currentBinding.RelativeSource;
                }
                else if (currentBinding.Source != null)
                {
                    newBinding.Source = currentBinding.Source;
                }

                newBinding.UpdateSourceTrigger = sourceBinding.UpdateSourceTrigger;

                BindingOperations.SetBinding(
                    TextBox,
                    TextBox.TextProperty,
                    newBinding);

                // Subscription goes remove-then-add so repeated calls never attach the handler
                // twice.
                _followsMeasureUnits = true;
                MeasureUnitsManager.MeasureUnitChanged -= MeasureUnitsManager_MeasureUnitChanged;
                MeasureUnitsManager.MeasureUnitChanged += MeasureUnitsManager_MeasureUnitChanged;
            }
        }));
    }

    /// <summary>
    /// Re-reads ValueText into the TextBox through the converter, so the displayed number follows a
    /// new measure unit without changing Value.
    /// </summary>
    private void MeasureUnitsManager_MeasureUnitChanged(object sender, EventArgs e)
    {
        if (UpdateOnMeasureUnitChanged)
        {
            TextBoxCtrl?.GetBindingExpression(TextBox.TextProperty)?.UpdateTarget();
        }
    }

    /// <summary>
    /// Commits once on key release after arrow stepping or an Enter flush, and marks the key
    /// handled.
    /// </summary>
    private void TextBoxCtrl_PreviewKeyUp(object sender, KeyEventArgs e)
    {
        e.Handled = false;
        if (e.Key == Key.Up || e.Key == Key.Down || (e.Key == Key.Enter && UpdateOnEnter))
        {
            e.Handled = true;
            Commit();
        }
    }

    /// <summary>
    /// Fires after clicks on the up/down part, so a button step is committed like a key step.
    /// </summary>
    private void UpDown_MouseUp(object sender, MouseButtonEventArgs e)
    {
        Commit();
    }

    /// <summary>
    /// Runs the command with a null parameter; with no command set nothing happens.
    /// </summary>
    private void Commit()
    {
        CommitChange?.Execute(null);
    }

    /// <summary>
    /// Keeps wheel events from bubbling on, for example to an outer scroll container, while wheel
    /// stepping is active.
    /// </summary>
    private void TextBoxCtrl_MouseWheel(object sender, MouseWheelEventArgs e)
    {
        e.Handled = !IgnoreScroll;
    }

    private void TextBoxCtrl_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
        if (!SelectAllOnMouseDown)
            return;

        // Once the TextBox has focus, clicks behave normally; a null TextBox yields null here and
        // is skipped.
        if (this.TextBox?.IsFocused == false)
        {
            this.SelectAll();
            e.Handled = true;
        }
    }
}
