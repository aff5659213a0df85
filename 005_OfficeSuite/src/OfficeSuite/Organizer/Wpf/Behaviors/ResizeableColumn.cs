/*
 * Attached markers for columns that take part in automatic width balancing. A column counts as
 * resizable only when MinWidth is set locally on it. Width is the starting width that InitColumns
 * uses when the column's own Width is Auto. MinWidth is the floor applied when columns to the
 * right of a change are resized.
 */
using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Organizer.Wpf.Behaviors;

public class ResizeableColumn : LayoutColumn
{
    private ResizeableColumn()
    {
    }

    #region Properties

    public static readonly DependencyProperty MinWidthProperty = DependencyProperty.RegisterAttached("MinWidth",
        typeof(double), typeof(ResizeableColumn));

    public static readonly DependencyProperty WidthProperty = DependencyProperty.RegisterAttached("Width",
        typeof(double), typeof(ResizeableColumn));

    public static double GetWidth(DependencyObject obj)
    {
        return (double)obj.GetValue(WidthProperty);
    }

    public static void SetWidth(DependencyObject obj, double value)
    {
        obj.SetValue(WidthProperty, value);
    }

    public static double GetMinWidth(DependencyObject obj)
    {
        return (double)obj.GetValue(MinWidthProperty);
    }

    public static void SetMinWidth(DependencyObject obj, double minWidth)
    {
        obj.SetValue(MinWidthProperty, minWidth);
    }

    #endregion

    #region IsResizeable Column

    /// <summary>
    /// Setting Width alone does not make a column resizable; only a locally set MinWidth counts,
    /// and a null column yields false.
    /// </summary>
    public static bool IsResizableColumn(GridViewColumn column)
    {
        if (column == null)
        {
            return false;
        }

        return HasPropertyValue(column, MinWidthProperty);
    }

    #endregion
}
