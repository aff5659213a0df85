/*
 * Stops a Fluent RibbonGroupBox from being focusable while collapsed, when the attached bool is
 * set to false. Setting it to false starts watching the box's State through a
 * DependencyPropertyDescriptor and hooks Loaded and Unloaded; setting it to true removes all
 * three. Unloaded stops watching, and Loaded resumes watching and rechecks the state at once.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Fluent;

namespace QuareFen.Wpf.Controls.Behaviors;

public class RibbonGroupBoxAttachedProperties
{
    /// <summary>
    /// The default of true means no box is watched until the value is set to false.
    /// </summary>
    public static readonly DependencyProperty FocusableWhenInCollapsedStateProperty =
        DependencyProperty.RegisterAttached(
            "FocusableWhenInCollapsedState",
            typeof(bool),
            typeof(RibbonGroupBoxAttachedProperties),
            new PropertyMetadata(true, OnFocusableWhenInCollapsedStateChanged));

    public static bool GetFocusableWhenInCollapsedState(DependencyObject obj) => (bool)obj.GetValue(FocusableWhenInCollapsedStateProperty);

    public static void SetFocusableWhenInCollapsedState(DependencyObject obj, bool value) => obj.SetValue(FocusableWhenInCollapsedStateProperty, value);

    private static void OnFocusableWhenInCollapsedStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not RibbonGroupBox groupBox)
        {
            return;
        }

        // Only a false value starts watching; true takes the removal branch.
        if (e.NewValue is bool focusableWhenInCollapsedState && !focusableWhenInCollapsedState)
        {
            DependencyPropertyDescriptor
                .FromProperty(RibbonGroupBox.StateProperty, typeof(RibbonGroupBox))
                .AddValueChanged(groupBox, StateChangedHandler);
            groupBox.Loaded += GroupBoxLoaded;
            groupBox.Unloaded += GroupBoxUnloaded;
        }
        else
        {
            DependencyPropertyDescriptor
                .FromProperty(RibbonGroupBox.StateProperty, typeof(RibbonGroupBox))
                .RemoveValueChanged(groupBox, StateChangedHandler);
            groupBox.Loaded -= GroupBoxLoaded;
            groupBox.Unloaded -= GroupBoxUnloaded;
        }
    }

    private static void GroupBoxLoaded(object sender, RoutedEventArgs e)
    {
        var descriptor = DependencyPropertyDescriptor.FromProperty(RibbonGroupBox.StateProperty, typeof(RibbonGroupBox));
        // Removing before adding keeps one registration when the box loads after the false setting
        // has already added the handler.
        descriptor.RemoveValueChanged(sender, StateChangedHandler);
        descriptor.AddValueChanged(sender, StateChangedHandler);
        // The state may have changed while unloaded and unwatched.
        StateChangedHandler(sender, EventArgs.Empty);
    }

    /// <summary>
    /// AddValueChanged keeps the box referenced, so dropping the handler here lets an unloaded box
    /// be released.
    /// </summary>
    private static void GroupBoxUnloaded(object sender, RoutedEventArgs e)
    {
        DependencyPropertyDescriptor
            .FromProperty(RibbonGroupBox.StateProperty, typeof(RibbonGroupBox))
            .RemoveValueChanged(sender, StateChangedHandler);
    }

    private static void StateChangedHandler(object sender, EventArgs e)
    {
        // Only a collapsed state changes Focusable; other states leave it as it is.
        if (sender is RibbonGroupBox { State: RibbonGroupBoxState.Collapsed } groupBox)
        {
            groupBox.Focusable = false;
        }
    }
}
