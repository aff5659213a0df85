/*
 * Marks GridView columns as fixed-width through an attached Width value. A column counts as fixed
 * only when that value is set locally on it. The layout manager then applies that width and turns
 * off hit testing on the column's resize grip.
 */
using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Organizer.Wpf.Behaviors;

public class FixedColumn : LayoutColumn
{
    private FixedColumn()
    {
    }

    #region Width attached property

    public static readonly DependencyProperty WidthProperty = DependencyProperty.RegisterAttached("Width",
        typeof(double), typeof(FixedColumn));

    public static double GetWidth(DependencyObject obj)
    {
        return (double)obj.GetValue(WidthProperty);
    }

    public static void SetWidth(DependencyObject obj, double width)
    {
        obj.SetValue(WidthProperty, width);
    }

    #endregion

    #region IsFixed Column

    /// <summary>
    /// A null column is reported as not fixed instead of reaching the base helper, which would
    /// throw.
    /// </summary>
    public static bool IsFixedColumn(GridViewColumn column)
    {
        if (column == null)
        {
            return false;
        }

        return HasPropertyValue(column, WidthProperty);
    }

    #endregion
}
