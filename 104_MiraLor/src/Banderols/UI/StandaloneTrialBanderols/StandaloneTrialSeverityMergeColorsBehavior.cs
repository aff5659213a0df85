/*
 * Attached property that, when a severity is set on an element, merges that severity's trial
 * colors into the element and removes the colors of the previous severity.
 */
using System.Windows;
using MiraLor.Banderols.Severity;

namespace MiraLor.Banderols.UI.StandaloneTrialBanderols;

internal class StandaloneTrialSeverityMergeColorsBehavior
{
    public static readonly DependencyProperty SeverityProperty = DependencyProperty.RegisterAttached("Severity", typeof(BanderolSeverity?), typeof(StandaloneTrialSeverityMergeColorsBehavior), new PropertyMetadata(null, SeverityChanged));

    public static BanderolSeverity? GetSeverity(DependencyObject obj)
    {
        return (BanderolSeverity?)obj.GetValue(SeverityProperty);
    }

    public static void SetSeverity(DependencyObject obj, BanderolSeverity? value)
    {
        obj.SetValue(SeverityProperty, value);
    }

    private static void SeverityChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
        // Setting the property back to null returns here and removes nothing, so the last merged
        // colors stay in place.
        if (e.NewValue is not BanderolSeverity newSeverity)
        {
            return;
        }

        StandaloneTrialMergeColors mergeColors = new StandaloneTrialMergeColors();
        mergeColors.MergeColors(sender, newSeverity);
        // New colors are merged before the old ones are removed. Equal severities skip removal, so
        // the dictionary that was just merged is not taken off again.
        if (e.OldValue is BanderolSeverity oldSeverity)
        {
            if (oldSeverity != newSeverity)
            {
                mergeColors.RemoveColors(sender, oldSeverity);
            }
        }
    }
}
