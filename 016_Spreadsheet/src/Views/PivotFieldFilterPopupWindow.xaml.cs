/*
 * Popup window for a pivot field's filter menu that routes filter and sort commands to the pivot
 * field filter view model held on the shared main model. Every handler except cancel first runs
 * the matching command on that view model, then clears the main model's reference and closes the
 * window, so the view model must be set before any of those commands fires. The menu focus handler
 * keeps the menu items' visual highlighting in step with keyboard focus.
 */
using ExcelApp;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Spreadsheet.Views;

public partial class PivotFieldFilterPopupWindow : MiraLor.Controls.ResizablePopupWindow
{
    public PivotFieldFilterPopupWindow()
    {
        InitializeComponent();
        InitInputBindings();
    }

    private void InitInputBindings()
    {
        CommandBindings.Add(new(ExcelCommands.ApplyFilterChanges, ApplyFilterChanges));
        CommandBindings.Add(new(ExcelCommands.CancelFilterChanges, CancelFilterChanges));
        CommandBindings.Add(new(ExcelCommands.PivotFieldClearFilters, PivotFieldClearFilters));
        CommandBindings.Add(new(ExcelCommands.SortPivotFieldLabelsAscending, SortPivotFieldLabelsAscending));
        CommandBindings.Add(new(ExcelCommands.SortPivotFieldLabelsDescending, SortPivotFieldLabelsDescending));
        // The small-to-large and old-to-new commands reuse the ascending handler, and
        // large-to-small and new-to-old reuse the descending one, so all of them run the same two
        // view model sorts.
        CommandBindings.Add(new(ExcelCommands.SortPivotFieldLabelsSmallLarge, SortPivotFieldLabelsAscending));
        CommandBindings.Add(new(ExcelCommands.SortPivotFieldLabelsLargeSmall, SortPivotFieldLabelsDescending));
        CommandBindings.Add(new(ExcelCommands.SortPivotFieldLabelsOldNew, SortPivotFieldLabelsAscending));
        CommandBindings.Add(new(ExcelCommands.SortPivotFieldLabelsNewOld, SortPivotFieldLabelsDescending));
    }

    private void CancelFilterChanges(object sender, ExecutedRoutedEventArgs e)
    {
        // No view model command runs here, so nothing is applied before the reference is dropped
        // and the window closes.
        ViewModels.ViewModelsFactory.MainModel.PivotFieldFilterViewModel = null;
        this.Close();
    }

    private void ApplyFilterChanges(object sender, ExecutedRoutedEventArgs e)
    {
        // The command is read through the shared property, so it must run before the next line
        // sets that property to null.
        ViewModels.ViewModelsFactory.MainModel.PivotFieldFilterViewModel.ApplyMultiChoiceFilter.Execute(null);
        ViewModels.ViewModelsFactory.MainModel.PivotFieldFilterViewModel = null;
        this.Close();
    }

    private void PivotFieldClearFilters(object sender, ExecutedRoutedEventArgs e)
    {
        ViewModels.ViewModelsFactory.MainModel.PivotFieldFilterViewModel.ClearPivotFieldFilterCommand.Execute(null);
        ViewModels.ViewModelsFactory.MainModel.PivotFieldFilterViewModel = null;
        this.Close();
    }

    private void SortPivotFieldLabelsAscending(object sender, ExecutedRoutedEventArgs e)
    {
        ViewModels.ViewModelsFactory.MainModel.PivotFieldFilterViewModel.SortPivotFieldLabelsAscending.Execute(null);
        ViewModels.ViewModelsFactory.MainModel.PivotFieldFilterViewModel = null;
        this.Close();
    }

    private void SortPivotFieldLabelsDescending(object sender, ExecutedRoutedEventArgs e)
    {
        ViewModels.ViewModelsFactory.MainModel.PivotFieldFilterViewModel.SortPivotFieldLabelsDescending.Execute(null);
        ViewModels.ViewModelsFactory.MainModel.PivotFieldFilterViewModel = null;
        this.Close();
    }

    /// <summary>
    /// Visual states are switched directly and without transitions, so highlighting follows
    /// keyboard focus rather than only mouse hover.
    /// </summary>
    private void Menu_IsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        //if the keyboard focus is moved away from the drop down list then remove the focus
        if (!(bool)e.NewValue)
        {
            // Each entry is cast to MenuItem, so the menu's items are expected to be MenuItem
            // objects themselves.
            foreach (MenuItem item in Menu.Items)
            {
                if (item.IsHighlighted)
                {
                    VisualStateManager.GoToState(item, "Normal", false);
                }
            }
            // Returning here skips the highlight step, which would otherwise act on whatever
            // element now holds focus outside the menu.
            return;
        }

        // Only a MenuItem holding focus is highlighted; focus on any other element inside the menu
        // changes nothing.
        if (Keyboard.FocusedElement is MenuItem newMenuItem)
        {
            VisualStateManager.GoToState(newMenuItem, "Highlighted", false);
        }
    }
}
