/*
 * Declares two attached properties for time panels. ColumnsCount defaults to 7 and
 * IsSelectionVisible defaults to false, and a change to either marks measure and arrange invalid;
 * SelectionPanel reads IsSelectionVisible to decide whether to show its segments. The setters use
 * SetCurrentValue, which changes the effective value without replacing a binding or style source.
 * Both change callbacks do nothing.
 */
using System.Windows;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
    public static class TimePanelProperties
    {
        internal static readonly DependencyProperty ColumnsCountProperty =
            DependencyProperty.RegisterAttached("ColumnsCount", typeof(int), typeof(MonthsViewInternalProperties),
                new FrameworkPropertyMetadata(7,
                    FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange,
                    OnColumnsCountChanged));
        internal static int GetColumnsCount(DependencyObject obj)
        {
            return (int)obj.GetValue(ColumnsCountProperty);
        }

        internal static void SetColumnsCount(DependencyObject obj, int value)
        {
            obj.SetCurrentValue(ColumnsCountProperty, value);
        }

        private static void OnColumnsCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        internal static readonly DependencyProperty IsSelectionVisibleProperty =
            DependencyProperty.RegisterAttached("IsSelectionVisible", typeof(bool), typeof(TimePanelProperties),
                new FrameworkPropertyMetadata(false,
                    FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange,
                    OnIsSelectionVisibleChanged));

        internal static bool GetIsSelectionVisible(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsSelectionVisibleProperty);
        }

        /// <summary>
        /// Takes an int: any non-zero value shows the selection and zero hides it.
        /// </summary>
        internal static void SetIsSelectionVisible(DependencyObject obj, int value)
        {
            obj.SetCurrentValue(IsSelectionVisibleProperty, value != 0);
        }

        private static void OnIsSelectionVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }
    }
}
