/*
 * Shows the account tree, which sits in one grid that is placed either directly in this view or
 * inside a popup sized to the view. OnDisplayModeChanged moves that grid between the two as the
 * layout panel changes the section's display mode. A floating section goes back to compact when
 * its popup closes, when a tree item is chosen or when the main layout type changes. The button
 * asks for expanded, and colour picks in a calendar's menu go to the folders view model.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media.Animation;
using QuareFen.Wpf.Controls.Popups;
using OfficeSuite.Framework.Wpf;
using OfficeSuite.Framework.Wpf.Bindings;
using OfficeSuite.Framework.Wpf.Controls;
using OfficeSuite.Organizer.App.Controls.MainLayout;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Wpf.Controls;
using OfficeSuite.Organizer.Wpf.Core;

namespace OfficeSuite.Organizer.App.Views.MainLayout;

public partial class AccountItemsSectionView : UserControlBase, ICompactControl
{
    private readonly OfficeSuitePopup floatingTreeViewPopup;
    private readonly Grid accountItemsControl;
    /// <summary>
    /// Kept in a field so the subscription to the main layout type stays alive as long as the view.
    /// </summary>
    private readonly OfficeSuite.Framework.Wpf.Bindings.IBinding layoutChangedBinding;

    /// <summary>
    /// Resolves the layout settings through the service locator, so XAML can create the view
    /// without arguments.
    /// </summary>
    public AccountItemsSectionView() : this(CommonServiceLocator.ServiceLocator.Current.GetInstance<ILayoutSettings>())
    {
    }

    public AccountItemsSectionView(ILayoutSettings layoutSettings)
    {
        InitializeComponent();

        floatingTreeViewPopup = Resources["FloatingTreeViewPopup"] as OfficeSuitePopup;
        accountItemsControl = Resources["AccountItemsContent"] as Grid;

        // The popup follows the view's rendered size one way, so a floating section covers the
        // same area as the docked one.
        var popupWidthBinding = new System.Windows.Data.Binding("ActualWidth") { Source = this, Mode = BindingMode.OneWay };
        var popupHeightBinding = new System.Windows.Data.Binding("ActualHeight") { Source = this, Mode = BindingMode.OneWay };
        floatingTreeViewPopup.SetBinding(WidthProperty, popupWidthBinding);
        floatingTreeViewPopup.SetBinding(HeightProperty, popupHeightBinding);

        // The section starts docked, with the grid as the view's own content.
        Content = accountItemsControl;

        // Any change of MainLayoutType runs CompactLayoutIfFloating, so only a floating section
        // reacts.
        layoutChangedBinding = layoutSettings.BindProperty(ls => ls.MainLayoutType)
            .ToCommand(_ => CompactLayoutIfFloating());
    }

    private void OfficeSuitePopup_Closed(object sender, PopupClosedEventArgs e)
    {
        // When the mode is already Expanded, as after the expand button, closing the popup must
        // not undo it.
        if (CompactControlProperties.GetDisplayMode(this) != DisplayMode.Expanded)
        {
            MainLayoutPanel.ChangeDisplayModeCommand.Execute(DisplayMode.Compact, this);
        }
    }

    private void Button_Click(object sender, RoutedEventArgs e)
    {
        MainLayoutPanel.ChangeDisplayModeCommand.Execute(DisplayMode.Expanded, this);
    }

    public void OnDisplayModeChanged(DisplayMode displayMode)
    {
        // The grid can have one parent at a time, so the view's Content is switched before the
        // grid becomes the popup's Child, and the Child is cleared before the grid returns as
        // Content.
        if (displayMode == DisplayMode.Floating)
        {
            var partDefinition = MainLayoutPanel.GetPartDefinition(this);
            if (partDefinition != null)
            {
                // The width grows from MinWidth to MinExpandedWidth over 0.1 s, while the content
                // fades from 0 to 1 over 0.2 s.
                var popupWidthAnimation = new DoubleAnimation(partDefinition.MinExpandedWidth, TimeSpan.FromSeconds(0.1));
                var popupOpacityAnimation = new DoubleAnimation(0, 1, TimeSpan.FromSeconds(0.2));

                // A held animation would hide the MinWidth set below, so earlier animations are
                // removed first.
                floatingTreeViewPopup.BeginAnimation(WidthProperty, null);
                accountItemsControl.BeginAnimation(OpacityProperty, null);

                floatingTreeViewPopup.Width = partDefinition.MinWidth;

                Content = floatingTreeViewPopup;
                floatingTreeViewPopup.Child = accountItemsControl;
                floatingTreeViewPopup.PlacementTarget = this;
                floatingTreeViewPopup.IsOpen = true;

                accountItemsControl.BeginAnimation(OpacityProperty, popupOpacityAnimation);
                floatingTreeViewPopup.BeginAnimation(WidthProperty, popupWidthAnimation);
            }
            else
            {
                Content = floatingTreeViewPopup;
                floatingTreeViewPopup.Child = accountItemsControl;
                floatingTreeViewPopup.PlacementTarget = this;
                floatingTreeViewPopup.IsOpen = true;
            }
        }
        else
        {
            floatingTreeViewPopup.Child = null;
            Content = accountItemsControl;

            floatingTreeViewPopup.Close(true, false);
        }
    }

    private void CompactLayoutIfFloating()
    {
        // Compact and expanded sections are left as they are.
        if (CompactControlProperties.GetDisplayMode(this) == DisplayMode.Floating)
        {
            MainLayoutPanel.ChangeDisplayModeCommand.Execute(DisplayMode.Compact, this);
        }
    }

    /// <summary>
    /// A colour picked in a calendar's menu: the folders view model changes the right-clicked calendar's colour.
    /// </summary>
    private void ColourMenuItem_Click(object sender, RoutedEventArgs e)
    {
        // Acts only when the clicked item carries a colour string, the menu's node holds a
        // calendar folder and the view's DataContext is the folders view model.
        if (e.OriginalSource is MenuItem { DataContext: string color } && sender is MenuItem { DataContext: OfficeSuite.Calendar.Wpf.Controls.TreeView.CalendarAccountItemNode node }
            && node.ViewModel is OfficeSuite.Calendar.Wpf.Controls.TreeView.CalendarFolderViewModel folder
            && DataContext is OfficeSuite.Calendar.Wpf.ViewModels.CalendarFoldersViewModel foldersViewModel)
        {
            ((System.Windows.Input.ICommand)foldersViewModel.ColorChangedCommand).Execute(new OfficeSuite.Calendar.Wpf.Models.ChangeCalendarColorModel { CalendarFolderViewModel = folder, CalendarFolderColor = color });
        }
    }

    /// <summary>
    /// Choosing an entry in a floating tree closes the popup by returning to compact.
    /// </summary>
    private void TreeView_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
        CompactLayoutIfFloating();
    }
}
