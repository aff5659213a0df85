/*
 * A numeric up/down control that can show a placeholder text instead of a number: an initial text
 * while its view model is in auto mode, and a past-minimum text when the user steps down again at
 * the minimum. Value and ValueText update each other through their change callbacks, clamping to
 * Minimum and Maximum. ManualValueSet decides whether a change to Value rewrites the text. Up and
 * down steps run through OnOperateAction, which commits typed text, steps in units and then
 * rebinds the inner text box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace MiraLor
{
    public partial class NumericUpDownWithInitialValueCtrl : NumericUpDownCrtl
    {
        /// <summary>
        /// False while the initial display text is shown, so changes to Value leave ValueText alone
        /// and the placeholder stays. Any up or down step sets it back to true.
        /// </summary>
        public bool ManualValueSet { get; private set; } = true;

        public NumericUpDownWithInitialValueCtrl()
        {
            InitializeComponent();
            // Runs on each data context change, so whether the initial text appears depends on the
            // view model present at that moment.
            DataContextChanged += SetInitialDisplayText;
        }

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(Decimal?), typeof(NumericUpDownWithInitialValueCtrl), new FrameworkPropertyMetadata(default(decimal?), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, ValueChangedCallback));
        public override Decimal? Value
        {
            get { return (decimal?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public static readonly DependencyProperty ValueTextProperty = DependencyProperty.Register(nameof(ValueText), typeof(String), typeof(NumericUpDownWithInitialValueCtrl), new FrameworkPropertyMetadata(default(String), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, ValueTextChangedCallback, CoerceValueChangeCallback));
        public new String ValueText
        {
            get { return (string)GetValue(ValueTextProperty); }
            set { SetValue(ValueTextProperty, value); }
        }

        /// <summary>
        /// Value that stands for the past-minimum state. ValueChangedCallback skips formatting when
        /// Value equals it, and typing PastMinValueDisplayText sets Value to it.
        /// </summary>
        public static readonly DependencyProperty PastMinValueProperty = DependencyProperty.Register(nameof(PastMinValue), typeof(Decimal?), typeof(NumericUpDownWithInitialValueCtrl), new PropertyMetadata(default));
        public Decimal? PastMinValue 
        {
            get { return (decimal?)GetValue(PastMinValueProperty); }
            set { SetValue(PastMinValueProperty, value); }
        }

        public static readonly DependencyProperty PastMinValueDisplayTextProperty = DependencyProperty.Register(nameof(PastMinValueDisplayText), typeof(String), typeof(NumericUpDownWithInitialValueCtrl), new PropertyMetadata(default));
        public String PastMinValueDisplayText
        {
            get { return (string)GetValue(PastMinValueDisplayTextProperty); }
            set { SetValue(PastMinValueDisplayTextProperty, value); }
        }

        public static readonly DependencyProperty InitialValueDisplayTextProperty = DependencyProperty.Register(nameof(InitialValueDisplayText), typeof(String), typeof(NumericUpDownWithInitialValueCtrl), new PropertyMetadata(default));
        public String InitialValueDisplayText
        {
            get { return (string)GetValue(InitialValueDisplayTextProperty); }
            set { SetValue(InitialValueDisplayTextProperty, value); }
        }

        public static readonly DependencyProperty ResetToInitialValueCommandProperty = DependencyProperty.Register(nameof(ResetToInitialValueCommand), typeof(ICommand), typeof(NumericUpDownWithInitialValueCtrl), new PropertyMetadata(default));
        public ICommand ResetToInitialValueCommand
        {
            get { return (ICommand)GetValue(ResetToInitialValueCommandProperty); }
            set { SetValue(ResetToInitialValueCommandProperty, value); }
        }

        protected override void OnUpIncr()
        {
            OnOperateAction(UpIncr);
        }

        protected override void OnDownIncr()
        {
            OnOperateAction(DownIncr);
        }

        private static void ValueChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RoutedEventArgs valueChangedEventArgs = new RoutedEventArgs(ValueChangedEvent);
            (d as UIElement)?.RaiseEvent(valueChangedEventArgs);
            // The text is rewritten only while ManualValueSet is true. A null Value, or one equal
            // to PastMinValue, leaves the text as it is, so a placeholder stays visible.
            if (d is NumericUpDownWithInitialValueCtrl numericUpDownWithInitialValueCtrl && numericUpDownWithInitialValueCtrl.ManualValueSet)
            {
                if (numericUpDownWithInitialValueCtrl.Value != null)
                {
                    if (numericUpDownWithInitialValueCtrl.Value != numericUpDownWithInitialValueCtrl.PastMinValue)
                    {
                        // Example: with Minimum 0, Maximum 10 and Value 12, ValueText becomes
                        // "10".
                        numericUpDownWithInitialValueCtrl.ValueText = ((decimal) numericUpDownWithInitialValueCtrl.Value).Clamp(numericUpDownWithInitialValueCtrl.Minimum, numericUpDownWithInitialValueCtrl.Maximum)
                                                                                                                              .ToString();
                    }
                }
            }
        }

        private static void ValueTextChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is NumericUpDownWithInitialValueCtrl numericUpDownWithInitialValueCtrl)
            {
                // Text that parses and differs from Value is clamped into both properties. For
                // example, with Maximum 10, typing "15" sets Value to 10 and rewrites the text to
                // "10". Writing ValueText re-enters this callback, which then finds Value equal
                // and falls through.
                if(Decimal.TryParse(numericUpDownWithInitialValueCtrl.ValueText, out decimal result))
                {
                    if (numericUpDownWithInitialValueCtrl.Value != result)
                    {
                        numericUpDownWithInitialValueCtrl.Value = result.Clamp(numericUpDownWithInitialValueCtrl.Minimum, numericUpDownWithInitialValueCtrl.Maximum);
                        numericUpDownWithInitialValueCtrl.ValueText = result.Clamp(numericUpDownWithInitialValueCtrl.Minimum, numericUpDownWithInitialValueCtrl.Maximum).ToString();
                        return;
                    }
                }

                // Reached when the text does not parse or already matches Value. The past-minimum
                // placeholder maps back to PastMinValue, and any other non-numeric text leaves
                // Value unchanged.
                if (numericUpDownWithInitialValueCtrl.ValueText == numericUpDownWithInitialValueCtrl.PastMinValueDisplayText)
                {
                    numericUpDownWithInitialValueCtrl.Value = numericUpDownWithInitialValueCtrl.PastMinValue;
                }
            }
        }

        private void SetInitialDisplayText(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The placeholder is shown only when InitialValueDisplayText is set and the view model
            // reports IsAuto. Otherwise ManualValueSet keeps its current value.
            if (InitialValueDisplayText != null)
            {
                if (e.NewValue is INumericUpDownWithInitialValueCtrlViewModel numericUpDownWithInitialValueCtrlViewModel)
                {
                    if (numericUpDownWithInitialValueCtrlViewModel.IsAuto)
                    {
                        ValueText = InitialValueDisplayText;
                        ManualValueSet = false;
                    }
                }
            }
        }

        /// <summary>
        /// Steps up from ValueInUnits, or from StartValueIfNull when that is null. Returns whether
        /// Value was already at Maximum before the step.
        /// </summary>
        private Boolean UpIncr()
        {
            Boolean wasAtMaximum = Value == Maximum;
            var value = StepUnits;

            decimal? minValueToStart;
            if (ValueInUnits != null)
            {
                minValueToStart = ValueInUnits;
            }else
            {
                minValueToStart = StartValueIfNull;
            }

            // A start below MinimumInUnits jumps straight to the minimum. When both start values
            // are null, the step size itself becomes the new value.
            if (minValueToStart < MinimumInUnits)
            {
                value = MinimumInUnits;
            }else
            if (minValueToStart != null)
            {
                value = RoundToStep((decimal)minValueToStart + value, value);
            }

            // A result at or past MaximumInUnits is not written in units. Value is set to Maximum
            // instead, and only if it differs.
            if (value < MaximumInUnits)
            {
                ValueInUnits = value;
            }
            else
            {
                if (Value != Maximum)
                {
                    Value = Maximum;
                }
            }

            return wasAtMaximum;
        }

        /// <summary>
        /// Steps down from ValueInUnits or StartValueIfNull and returns whether Value was already
        /// at Minimum. With no start value at all, it goes straight to Minimum.
        /// </summary>
        private Boolean DownIncr()
        {
            Boolean wasAtMinimum = Value == Minimum;

            var newValue = StepUnits;
            decimal? value = null;

            if (ValueInUnits != null)
            {
                value = ValueInUnits;
            }
            else
            {
                value = StartValueIfNull;
            }

            if (value == null)
            {
                Value = Minimum;
            }
            else
            {
                value = RoundToStep((decimal)value - newValue, newValue);

                // A result at or below MinimumInUnits snaps to Minimum. For example, ValueInUnits
                // 1 and StepUnits 1 give RoundToStep(0, 1); if that is not above MinimumInUnits,
                // Value becomes Minimum.
                if (value > MinimumInUnits)
                {
                    ValueInUnits = value;
                }
                else
                {
                    if (Value != Minimum)
                    {
                        Value = Minimum;
                    }
                }
            }

            return wasAtMinimum;
        }

        protected delegate Boolean OperateAction();

        private void OnOperateAction(OperateAction opAct)
        {
            // Any step ends the initial-display mode, so later changes to Value rewrite the text
            // again.
            ManualValueSet = true;
            // While the box has focus, typed text may not yet be in ValueText. Pushing it first
            // makes the step start from what the user sees.
            if (TextBoxCtrl.IsFocused)
            {
                TextBoxCtrl.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            }

            // Holds the step's boundary flag. For DownIncr, it is whether Value was already at
            // Minimum before stepping.
            var wasAtMinimum = opAct();

            if (!TextBoxCtrl.IsFocused)
            {
                Focus();
            }

            // Restore a possibly lost binding
            if (Value == Minimum && wasAtMinimum && PastMinValueDisplayText != null)
            {
                // A down step while already at Minimum, with a past-minimum text configured,
                // leaves the numeric range. The view model is asked to reset and the box shows
                // PastMinValueDisplayText.
                ResetToInitialValueCommand?.Execute(null);

                // ValueText carries PastMinValueDisplayText, so the box shows it while typed
                // text still reaches ValueText.
                ValueText = PastMinValueDisplayText;
                // The new binding replaces whatever binding the text box had and reattaches it to
                // this control's ValueText through ValueConverter.
                Binding binding = new("ValueText")
                {
                    Source = this,
                    Mode = BindingMode.TwoWay,
                    Converter = ValueConverter
                };

                TextBoxCtrl.SetBinding(TextBox.TextProperty, binding);
            }
            else
            {
                // Rebinds after a normal step. TextBox.Text binds two-way by default, so this acts
                // like the binding above. Selecting all lets the next keystroke replace the
                // number.
                Binding binding = new("ValueText")
                {
                    Source = this,
                    Converter = ValueConverter
                };

                TextBoxCtrl.SetBinding(TextBox.TextProperty, binding);

                TextBoxCtrl.SelectAll();
            }
        }
    }
}
