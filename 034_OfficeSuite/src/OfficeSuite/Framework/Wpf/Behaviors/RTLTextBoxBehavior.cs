/*
 * Sets a TextBox's FlowDirection from its content once the attached RTLTextBox property becomes
 * true. Direction is then re-evaluated on every text change and once when the box loads.
 * SwitchOrientationIfNecessary uses the first letter of non-empty text, via StartsWithRTL. For
 * empty text it falls back to the current input language or the parent's direction, depending on
 * LTRDefaultFlowDirection and keyboard focus. ChangeContentAlignment additionally sets
 * TextAlignment when the nearest Grid flows right to left.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace OfficeSuite.Framework.Wpf.Behaviors;

public class RTLTextBoxBehavior : RTLBaseBehavior
{
    public static readonly DependencyProperty ChangeContentAlignmentProperty =
        DependencyProperty.RegisterAttached(
            "ChangeContentAlignment",
            typeof(bool),
            typeof(RTLTextBoxBehavior),
            new PropertyMetadata(false));

    /// <summary>
    /// Defaults to true, so an empty box follows the current input language unless this is set to
    /// false.
    /// </summary>
    public static readonly DependencyProperty LTRDefaultFlowDirectionProperty =
        DependencyProperty.RegisterAttached(
            "LTRDefaultFlowDirection",
            typeof(bool),
            typeof(RTLTextBoxBehavior),
            new PropertyMetadata(true));

    public static readonly DependencyProperty RTLTextBoxProperty =
        DependencyProperty.RegisterAttached(
            "RTLTextBox",
            typeof(bool),
            typeof(RTLTextBoxBehavior),
            new PropertyMetadata(false, OnRTLTextBoxChanged));

    public static void SetChangeContentAlignment(DependencyObject depObject, bool value) =>
        depObject.SetValue(ChangeContentAlignmentProperty, value);

    public static bool GetChangeContentAlignment(DependencyObject depObject) =>
        (bool)depObject.GetValue(ChangeContentAlignmentProperty);
    
    public static void SetLTRDefaultFlowDirection(DependencyObject depObject, bool value) =>
        depObject.SetValue(LTRDefaultFlowDirectionProperty, value);

    public static bool GetLTRDefaultFlowDirection(DependencyObject depObject) =>
        (bool)depObject.GetValue(LTRDefaultFlowDirectionProperty);

    public static void SetRTLTextBox(DependencyObject depObject, bool value) => depObject.SetValue(RTLTextBoxProperty, value);

    /// <summary>
    /// Turning the property off removes only the TextChanged handler. The Loaded handler detaches
    /// itself after its first run.
    /// </summary>
    private static void OnRTLTextBoxChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
        if (sender is TextBox textBox)
        {
            if ((bool)e.NewValue)
            {
                textBox.TextChanged += Element_TextChanged;
                textBox.Loaded += ElementOnLoaded;
            }
            else
            {
                textBox.TextChanged -= Element_TextChanged;
            }
        }
    }

    /// <summary>
    /// Runs once, so text already present when the box loads sets the direction before any edit.
    /// </summary>
    private static void ElementOnLoaded(object sender, RoutedEventArgs e)
    {
        if (sender is TextBox)
        {
            (sender as TextBox).Loaded -= ElementOnLoaded;
            SwitchOrientationIfNecessary(sender as TextBox);
        }
    }

    protected static void SwitchOrientationIfNecessary(TextBox tb)
    {
        if (tb is not null)
        {
            var newFlowDirection = FlowDirection.LeftToRight;
            var text = tb.Text;

            // Non-empty text is judged by its first letter, skipping digits and other non-letters.
            // Text like "42" followed by a right-to-left letter yields RightToLeft.
            if (!string.IsNullOrEmpty(text))
            {
                newFlowDirection = StartsWithRTL(text) ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
            }
            else
            {
                // With empty text, the input language decides the direction when
                // LTRDefaultFlowDirection is true or the box has keyboard focus.
                var currentLangIsRtl =
                    System.Windows.Input.InputLanguageManager.Current.CurrentInputLanguage.TextInfo.IsRightToLeft;

                if (GetLTRDefaultFlowDirection(tb))
                {
                    newFlowDirection =
                        currentLangIsRtl ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
                }
                else if (tb.IsKeyboardFocusWithin)
                {
                    newFlowDirection =
                        currentLangIsRtl ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
                }
                else
                {
                    // Empty, unfocused, and LTRDefaultFlowDirection false: the direction comes
                    // from a FrameworkElement parent. If Parent is not a FrameworkElement, it
                    // stays LeftToRight.
                    if (tb.Parent is FrameworkElement parent)
                    {
                        newFlowDirection = parent.FlowDirection;
                    }

                    // Removing before adding keeps a single subscription however often this branch
                    // runs. Both focus events share one handler, so entering or leaving the box
                    // re-evaluates the direction.
                    tb.GotKeyboardFocus -= TbOnGotKeyboardFocus;
                    tb.GotKeyboardFocus += TbOnGotKeyboardFocus;
                    tb.LostKeyboardFocus -= TbOnGotKeyboardFocus;
                    tb.LostKeyboardFocus += TbOnGotKeyboardFocus;
                }
            }

            if (tb.FlowDirection != newFlowDirection)
            {
                tb.FlowDirection = newFlowDirection;
            }

            // workarouond for the situation where the control inside the
            // Grid with FlowDirection= RightToLeft is defaulting all the controlsi to FlowDirection= LeftToRight.
            var grid = tb.FindParent<Grid>(false);
            // Applies only when ChangeContentAlignment is true and the Grid found is right to
            // left. A left-to-right box then gets Right alignment, and a right-to-left box gets
            // Left.
            if (grid is not null && GetChangeContentAlignment(tb) && grid.FlowDirection == FlowDirection.RightToLeft)
            {
                if (tb.FlowDirection == FlowDirection.LeftToRight)
                {
                    tb.TextAlignment = TextAlignment.Right;
                }
                else
                {
                    tb.TextAlignment = TextAlignment.Left;
                }
            }
        }
    }

    /// <summary>
    /// Focus changes which empty-text branch applies, so the direction is recomputed whenever focus
    /// arrives or leaves.
    /// </summary>
    private static void TbOnGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
        SwitchOrientationIfNecessary(sender as TextBox);
    }

    private static void Element_TextChanged(object sender, TextChangedEventArgs e)
    {
        SwitchOrientationIfNecessary(sender as TextBox);
    }
}
