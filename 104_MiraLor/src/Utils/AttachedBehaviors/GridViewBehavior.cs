/*
 * Holds two plain attached properties for grid views, a sort state and a column-resize flag, with
 * Get and Set accessors. Neither has a change callback, so setting them only stores the value for
 * other code or templates to read.
 */
using System.Windows;

namespace MiraLor.Utils.AttachedBehaviors
{
    public class GridViewBehavior
    {
        /// <summary>
        /// Defaults to SortState.None, so an element reports no sort until a value is set.
        /// </summary>
        public static readonly DependencyProperty SortStateProperty =
            DependencyProperty.RegisterAttached("SortState",
                typeof(SortState),
                typeof(GridViewBehavior),
                new PropertyMetadata(SortState.None));

        public static SortState GetSortState(DependencyObject obj)
        {
            return (MiraLor.Utils.AttachedBehaviors.SortState)obj.GetValue(SortStateProperty);
        }

        public static void SetSortState(DependencyObject obj, SortState value)
        {
            obj.SetValue(SortStateProperty, value);
        }

        /// <summary>
        /// Defaults to true, so resizing counts as allowed unless it is explicitly turned off.
        /// </summary>
        public static readonly DependencyProperty CanUserResizeColumnsProperty =
            DependencyProperty.RegisterAttached("CanUserResizeColumns",
                typeof(bool),
                typeof(GridViewBehavior),
                new PropertyMetadata(true));

        public static bool GetCanUserResizeColumns(DependencyObject obj)
        {
            return (bool)obj.GetValue(CanUserResizeColumnsProperty);
        }

        public static void SetCanUserResizeColumns(DependencyObject obj, bool value)
        {
            obj.SetValue(CanUserResizeColumnsProperty, value);
        }
    }
}
