/*
 * Shared base for the column markers. It holds an attached Name and the helpers that decide
 * whether a marker property was set directly on a GridViewColumn.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Organizer.Wpf.Behaviors;

public abstract class LayoutColumn
{
    #region Properties

    public static readonly DependencyProperty NameProperty =
        DependencyProperty.RegisterAttached("Name", typeof(string), typeof(LayoutColumn));

    public static string GetName(DependencyObject obj)
    {
        return (string)obj.GetValue(NameProperty);
    }

    public static void SetName(DependencyObject obj, string name)
    {
        obj.SetValue(NameProperty, name);
    }

    #endregion

    #region Helper Methods

    /// <summary>
    /// Only the local value is checked, so values from styles or defaults do not count. When
    /// nothing is set, ReadLocalValue returns DependencyProperty.UnsetValue, whose type differs
    /// from the property type, so the result is false.
    /// </summary>
    protected static bool HasPropertyValue(GridViewColumn column, DependencyProperty dp)
    {
        if (column == null)
        {
            throw new ArgumentNullException(nameof(column));
        }

        var value = column.ReadLocalValue(dp);
        if (value != null && value.GetType() == dp.PropertyType)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Uses the same local-value test as HasPropertyValue, but returns the stored width, or null
    /// when it is unset. The cast expects dp to be a double property.
    /// </summary>
    protected static double? GetColumnWidth(GridViewColumn column, DependencyProperty dp)
    {
        if (column == null)
        {
            throw new ArgumentNullException(nameof(column));
        }

        var value = column.ReadLocalValue(dp);
        if (value != null && value.GetType() == dp.PropertyType)
        {
            return (double)value;
        }

        return null;
    }

    #endregion
}
