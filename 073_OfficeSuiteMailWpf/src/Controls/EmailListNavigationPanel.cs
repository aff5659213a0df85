/*
 * Lays out a search bar, filter shortcuts and a paging component, which are expected as
 * Children[0] (a StretchDecorator), [1] and [2]. With the Vertical mail layout all three sit in
 * one row: shortcuts first, shown only when ListViewType is not List, then the search bar filling
 * the gap, then paging. With any other layout the search bar takes a full-width top row, and a
 * second row holds the shortcuts at the left and paging at the right. The shortcuts appear only if
 * both fit across the width. MeasureOverride records whether shortcuts are shown in
 * arrangeFilterShortcuts, and ArrangeOverride relies on that value, so arrange must follow a
 * measure.
 */
using OfficeSuite.Framework.Wpf;
using OfficeSuite.Framework.Wpf.Panels;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Wpf.Core;
using System;
using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Mail.Wpf.Controls;

internal class EmailListNavigationPanel : Panel
{
    public static readonly DependencyProperty MailLayoutTypeProperty =
        DependencyProperty.Register(nameof(MailLayoutType), typeof(MailLayoutType), typeof(EmailListNavigationPanel), new FrameworkPropertyMetadata(default(MailLayoutType), FrameworkPropertyMetadataOptions.AffectsMeasure));
    public static readonly DependencyProperty ListViewTypeProperty =
        DependencyProperty.Register(nameof(ListViewType), typeof(ListViewType), typeof(EmailListNavigationPanel), new FrameworkPropertyMetadata(ListViewType.List, FrameworkPropertyMetadataOptions.AffectsMeasure));

    /// <summary>
    /// Written by MeasureOverride and read by ArrangeOverride; when false, the shortcuts are
    /// arranged into an empty rectangle and take no space.
    /// </summary>
    private bool arrangeFilterShortcuts;
    private double searchBarWidth;

    /// <summary>
    /// Every advance of the running offset in ArrangeOverride goes through SnapValue on this snap.
    /// </summary>
    private DevicePixelSnapSource devicePixelSnapSource = new DevicePixelSnapSource();
    private DevicePixelSnap devicePixelSnap => devicePixelSnapSource.DevicePixelSnap;

    public MailLayoutType MailLayoutType
    {
        get => (MailLayoutType)GetValue(MailLayoutTypeProperty);
        set => SetValue(MailLayoutTypeProperty, value);
    }

    public ListViewType ListViewType
    {
        get => (ListViewType)GetValue(ListViewTypeProperty);
        set => SetValue(ListViewTypeProperty, value);
    }

    protected override Size MeasureOverride(Size availableSize)
    {
        var searchBar = (Children[0] as StretchDecorator);
        var filterShortcuts = (Children[1] as FrameworkElement);
        var pagingComponent = (Children[2] as FrameworkElement);

        // The first pass at full size only collects desired widths; the search bar is measured
        // again below with what remains.
        searchBar.Measure(availableSize);
        pagingComponent.Measure(availableSize);
        filterShortcuts.Measure(availableSize);

        Size size = new();

        if (MailLayoutType == MailLayoutType.Vertical)
        {
            if (ListViewType == ListViewType.List)
            {
                arrangeFilterShortcuts = false;
                // In list view there are no shortcuts, so 600 available with 80 of paging gives
                // the search bar 520.
                searchBarWidth = Math.Max(0, availableSize.Width - pagingComponent.DesiredSize.Width);
                searchBar.Measure(new(searchBarWidth, availableSize.Height));
                size.Height = Math.Max(searchBar.DesiredSize.Height, pagingComponent.DesiredSize.Height);
            }
            else
            {
                arrangeFilterShortcuts = true;
                // The search bar gets what is left after paging and shortcuts; with 600 available,
                // 80 paging and 120 shortcuts it is measured at 400. On a narrow panel it stops at
                // zero.
                searchBarWidth = Math.Max(0, availableSize.Width - pagingComponent.DesiredSize.Width - filterShortcuts.DesiredSize.Width);
                searchBar.Measure(new(searchBarWidth, availableSize.Height));
                size.Height = Math.Max(searchBar.DesiredSize.Height, pagingComponent.DesiredSize.Height);
                size.Height = Math.Max(size.Height, filterShortcuts.DesiredSize.Height);
            }
            size.Width = availableSize.Width;
        }
        else
        {
            searchBarWidth = availableSize.Width;
            searchBar.Measure(availableSize);
            // Second row check: at 600 wide, 120 of shortcuts plus 80 of paging fits; at 150 wide
            // it does not, and the shortcuts are hidden.
            arrangeFilterShortcuts = availableSize.Width - filterShortcuts.DesiredSize.Width - pagingComponent.DesiredSize.Width >= 0;
            size.Width = availableSize.Width;
            // Height stacks the two rows: the search bar, plus the taller of shortcuts and paging,
            // or paging alone.
            size.Height = searchBar.DesiredSize.Height;

            if (arrangeFilterShortcuts)
                size.Height += Math.Max(filterShortcuts.DesiredSize.Height, pagingComponent.DesiredSize.Height);
            else
                size.Height += pagingComponent.DesiredSize.Height;
        }

        return size;
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        var searchBar = (Children[0] as StretchDecorator);
        var filterShortcuts = (Children[1] as FrameworkElement);
        var pagingComponent = (Children[2] as FrameworkElement);

        double left = 0.0;

        if (MailLayoutType == MailLayoutType.Vertical)
        {
            // Single row, so every child gets the height of the tallest one shown.
            double height = Math.Max(searchBar.DesiredSize.Height, pagingComponent.DesiredSize.Height);

            if (arrangeFilterShortcuts)
            {
                height = Math.Max(height, filterShortcuts.DesiredSize.Height);
                filterShortcuts.Arrange(new(left, 0, filterShortcuts.DesiredSize.Width, height));
                left += devicePixelSnap.SnapValue(filterShortcuts.DesiredSize.Width);
            }
            else
                filterShortcuts.Arrange(default);

            // The search bar fills what lies between shortcuts and paging; with 600 final width,
            // 120 shortcuts and 80 paging it gets 400, and paging lands at 520.
            double width = Math.Max(0, finalSize.Width - left - pagingComponent.DesiredSize.Width);
            searchBar.Arrange(new(left, 0, width, height));
            left += devicePixelSnap.SnapValue(width);

            pagingComponent.Arrange(new(left, 0, pagingComponent.DesiredSize.Width, height));
        }
        else
        {
            // In this branch left serves as the vertical offset: the second row starts below the
            // snapped search bar height.
            searchBar.Arrange(new(0, left, finalSize.Width, searchBar.DesiredSize.Height));
            left += devicePixelSnap.SnapValue(searchBar.DesiredSize.Height);
            double maxHeight = pagingComponent.DesiredSize.Height;

            if (arrangeFilterShortcuts)
            {
                maxHeight = Math.Max(maxHeight, filterShortcuts.DesiredSize.Height);
                filterShortcuts.Arrange(new(0, left, filterShortcuts.DesiredSize.Width, maxHeight));
            }
            else
                filterShortcuts.Arrange(default);

            // Paging is right-aligned at the final width minus its own width.
            double maxWidth = finalSize.Width - pagingComponent.DesiredSize.Width;
            pagingComponent.Arrange(new(maxWidth, left, pagingComponent.DesiredSize.Width, maxHeight));
        }

        return base.ArrangeOverride(finalSize);
    }
}
