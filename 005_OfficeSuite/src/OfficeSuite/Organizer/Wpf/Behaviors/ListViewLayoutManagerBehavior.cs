/*
 * Attached properties that let XAML turn on column layout management for a ListView. Setting
 * IsEnabled to true creates a ListViewLayoutManager, which subscribes itself to the list's events,
 * and stores it in the GridViewLayoutManager attached property. RecalculateColumnsOnResize is
 * forwarded to that stored manager.
 */
using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Organizer.Wpf.Behaviors;

public class ListViewLayoutManagerBehavior
{
    #region Attached properties

    public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.RegisterAttached("IsEnabled",
        typeof(bool), typeof(ListViewLayoutManagerBehavior),
        new PropertyMetadata(OnIsEnabledChanged));

    public static bool GetIsEnabled(DependencyObject obj)
    {
        return (bool)obj.GetValue(IsEnabledProperty);
    }

    public static void SetIsEnabled(DependencyObject obj, bool value)
    {
        obj.SetValue(IsEnabledProperty, value);
    }

    /// <summary>
    /// Only ListView targets get a manager. A manager is created only when the new value is true,
    /// and each such change stores a newly created manager.
    /// </summary>
    private static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is ListView && e.NewValue is true)
        {
            // Storing the manager on the list lets the RecalculateColumnsOnResize handler, and any
            // other caller, reach it through GetGridViewLayoutManager.
            SetGridViewLayoutManager(d, new ListViewLayoutManager(d as ListView));
        }
    }

    public static readonly DependencyProperty RecalculateColumnsOnResizeProperty =
        DependencyProperty.RegisterAttached("RecalculateColumnsOnResize",
            typeof(bool), typeof(ListViewLayoutManagerBehavior),
            new PropertyMetadata(false, OnRecalculateColumnsOnResizePropertyChange));

    public static bool GetRecalculateColumnsOnResize(DependencyObject obj)
    {
        return (bool)obj.GetValue(RecalculateColumnsOnResizeProperty);
    }

    public static void SetRecalculateColumnsOnResize(DependencyObject obj, bool value)
    {
        obj.SetValue(RecalculateColumnsOnResizeProperty, value);
    }

    private static void OnRecalculateColumnsOnResizePropertyChange(DependencyObject d,
        DependencyPropertyChangedEventArgs e)
    {
        // The manager exists only after IsEnabled has become true. If RecalculateColumnsOnResize
        // is applied first, the value is not forwarded here, and the manager keeps its default of
        // false.
        var gridViewLayoutManager = GetGridViewLayoutManager(d);
        if (gridViewLayoutManager != null)
        {
            gridViewLayoutManager.RecaculateColumnsOnResize = (bool)e.NewValue;
        }
    }

    /// <summary>
    /// Holds the manager created for a list, so callers can reach its Reload and Unload through
    /// GetGridViewLayoutManager.
    /// </summary>
    public static readonly DependencyProperty GridViewLayoutManagerProperty =
        DependencyProperty.RegisterAttached("GridViewLayoutManager",
            typeof(ListViewLayoutManager), typeof(ListViewLayoutManagerBehavior),
            new PropertyMetadata(OnGridViewLayoutManagerChanged));

    public static ListViewLayoutManager GetGridViewLayoutManager(DependencyObject obj)
    {
        return (ListViewLayoutManager)obj.GetValue(GridViewLayoutManagerProperty);
    }

    public static void SetGridViewLayoutManager(DependencyObject obj, ListViewLayoutManager value)
    {
        obj.SetValue(GridViewLayoutManagerProperty, value);
    }

    private static void OnGridViewLayoutManagerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
    }

    #endregion
}
