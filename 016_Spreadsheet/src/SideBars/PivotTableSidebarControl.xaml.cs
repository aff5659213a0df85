/*
 * Runs a reference-browse mode for the Range editor of the pivot table sidebar and handles the
 * sidebar's name box and list boxes. The command toggles the mode. On entry it saves the editor
 * text and the active address, starts select-reference mode and subscribes to global sheet events.
 * Picked, replaced or changed references are written back into the editor on the dispatcher.
 * Enter, Escape, the command again or focus moving elsewhere within the sidebar leave the mode
 * through QuitSelectRefMode. Pivot name edits are buffered in the view model and committed when
 * the name box loses keyboard focus.
 */
#define TRACE
using QuareFen.TagManager.Configurations;
using MiraLor.NewFeatures;
using OfficeSuite.Localization.Resources;
using QuareFen.Wpf.Utils;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using ExcelLibInterop;

namespace Spreadsheet.SideBars;

public partial class PivotTableSidebarControl : UserControl
{
    /// <summary>
    /// Guards enter and quit so the event handlers are subscribed and removed only once per browse
    /// session.
    /// </summary>
    private bool in_browse_mode = false;
    /// <summary>
    /// Editor text captured on entering browse mode; Escape puts it back.
    /// </summary>
    private string oldText;

    /// <summary>
    /// Absolute address of the active range before browsing; QuitSelectRefMode returns to it.
    /// </summary>
    private string returnAdress;

    public PivotTableSidebarControl()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Does nothing outside browse mode. The handlers are removed before BrowseForArgFinished is
    /// raised, so this control's own OnBrowseForArgFinished does not react to its own notification.
    /// </summary>
    private void QuitSelectRefMode(IInputElement newFocus)
    {
        if (in_browse_mode)
        {
            in_browse_mode = false;
            ExcelLib.QuitSelectRefMode();
            EventSources.GlobalControlEvents.ActiveSheetChanged -= GlobalControlEvents_ActiveSheetChanged;
            EventSources.GlobalControlEvents.BrowseForArgFinished -= OnBrowseForArgFinished;
            EventSources.GlobalControlEvents.ReferenceChanged -= OnReferenceChanged;
            EventSources.GlobalControlEvents.ReferenceReplaced -= OnReferenceReplaced;
            EventSources.GlobalControlEvents.ReferencePicked -= OnReferencePicked;
            EventSources.GlobalControlEvents.OnBrowseForArgFinished(Range, EventArgs.Empty);

            ExcelLib.Goto(returnAdress);
            Range.InBrowse = false;

            // Pushes the final reference text, which may be the restored oldText after Escape, to
            // the bound source.
            Range.GetBindingExpression(Controls.EditWithBrowseCells.TextProperty).UpdateSource();
            if (newFocus is { })
            {
                // Deferring to ApplicationIdle lets the focus change run after pending
                // higher-priority dispatcher work.
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() =>
                {
                    Keyboard.Focus(newFocus);
                }));
            }
        }
    }

    private void OnReferencePicked(object sender, EventSources.ReferencePickedArgs args)
    {
        ExcelRange range = new ExcelRange(args.sel);
        UpdateOnRangeChanged(range, true);
    }

    /// <summary>
    /// Called by the picked, replaced and changed handlers. Picked and replaced pass reenter true,
    /// so select-reference mode restarts with the new address; changed only updates the text.
    /// </summary>
    void UpdateOnRangeChanged(ExcelRange rng, bool reenter)
    {
        // The address is read now, so the deferred UI update uses this value.
        string txt = rng.AbsoluteFullAddress;
        Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() =>
        {
            // Puts the caret at the end of the new address with nothing selected.
            Range.Text = txt;
            Range.txtBox.SelectionStart = txt.Length;
            Range.txtBox.SelectionLength = 0;
            ViewModels.ViewModelsFactory.RefSelectionViewModel.UpdateReferneces();
        }));

        if (reenter)
            ExcelLib.EnterSelectRefMode("=" + txt, "", 1, true, true, true, true);
    }

    private void OnReferenceReplaced(object sender, EventSources.ReferenceReplacedArgs args)
    {
        ExcelRange range = new ExcelRange(args.sel);
        UpdateOnRangeChanged(range, true);
    }

    private void OnReferenceChanged(object sender, EventSources.ReferenceReplacedArgs args)
    {
        ExcelRange range = new ExcelRange(args.sel);
        UpdateOnRangeChanged(range, false);
    }

    /// <summary>
    /// The same command enters browse mode and, if already browsing, quits it without a focus
    /// target.
    /// </summary>
    private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
    {
        if (!in_browse_mode)
        {
            in_browse_mode = true;
            Range.InBrowse = true;
            oldText = Range.Text;
            returnAdress = ExcelLib.ActiveRange.AbsoluteFullAddress;
            // The editor text is passed with a leading "=" as the reference expression to edit.
            ExcelLib.EnterSelectRefMode("=" + Range.Text, "", 1, true, true, true, true);
            EventSources.GlobalControlEvents.ActiveSheetChanged += GlobalControlEvents_ActiveSheetChanged;
            EventSources.GlobalControlEvents.OnBrowseForArgStarted(Range, EventArgs.Empty);
            EventSources.GlobalControlEvents.BrowseForArgFinished += OnBrowseForArgFinished;
            EventSources.GlobalControlEvents.ReferenceChanged += OnReferenceChanged;
            EventSources.GlobalControlEvents.ReferenceReplaced += OnReferenceReplaced;
            EventSources.GlobalControlEvents.ReferencePicked += OnReferencePicked;
            // Jumps the sheet to the current reference so it is visible while browsing.
            ExcelLib.Goto(Range.Text);
            Keyboard.Focus(Range.txtBox);
        }
        else
            QuitSelectRefMode(null);
    }

    /// <summary>
    /// After a sheet switch, select-reference mode is started again from the current editor text.
    /// </summary>
    private void GlobalControlEvents_ActiveSheetChanged(object sender, EventArgs e)
    {
        if (in_browse_mode)
        {
            ExcelLib.EnterSelectRefMode("=" + Range.Text, "", 1, true, true, true, true);
        }
    }

    /// <summary>
    /// Ends the session when browsing is finished by another source. Handlers are removed only if
    /// still browsing, but the flag is always cleared. No Goto or source update happens here.
    /// </summary>
    private void OnBrowseForArgFinished(object sender, EventArgs e)
    {
        if (in_browse_mode)
        {
            EventSources.GlobalControlEvents.ActiveSheetChanged -= GlobalControlEvents_ActiveSheetChanged;
            EventSources.GlobalControlEvents.BrowseForArgFinished -= OnBrowseForArgFinished;
            EventSources.GlobalControlEvents.ReferenceChanged -= OnReferenceChanged;
            EventSources.GlobalControlEvents.ReferenceReplaced -= OnReferenceReplaced;
            EventSources.GlobalControlEvents.ReferencePicked -= OnReferencePicked;
        }
        in_browse_mode = false;
    }

    private void Range_LostFocus(object sender, RoutedEventArgs e)
    {

    }

    /// <summary>
    /// Enter commits the browsed reference; Escape first restores the text saved on entry. Both act
    /// only while the editor is browsing and mark the key handled.
    /// </summary>
    private void Range_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter)
        {
            var editor = sender as Controls.EditWithBrowseCells;

            if (editor is { InBrowse: true })
            {
                QuitSelectRefMode(Range.txtBox);
                e.Handled = true;
            }
        }

        if (e.Key == Key.Escape)
        {
            var editor = sender as Controls.EditWithBrowseCells;

            if (editor is { InBrowse: true })
            {
                editor.Text = oldText;
                QuitSelectRefMode(Range.txtBox);
                e.Handled = true;
            }
        }
    }

    /// <summary>
    /// Enter commits the text box binding at once and hands focus back to the main view.
    /// </summary>
    private void TextBox_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter)
        {
            (sender as TextBox)?.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            e.Handled = true;
            EventSources.GlobalControlEvents.OnMainViewShouldTakeFocus(sender, e);
        }
    }

    

    /// <summary>
    /// The container is null when the selected item has no generated container, and then no
    /// scrolling happens.
    /// </summary>
    void ScrollStyles(ListBox lb)
    {
        if (lb is not null)
        {
            ListBoxItem selItem = (ListBoxItem)lb.ItemContainerGenerator.ContainerFromItem(lb.SelectedItem);
            if (selItem is not null)
            {
                selItem.BringIntoView();
                lb.UpdateLayout();
            }
        }
    }

    private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        ScrollStyles(sender as ListBox);
    }

    /// <summary>
    /// Refreshes SelectedItem from its binding before scrolling, so the bound selection is brought
    /// into view on load.
    /// </summary>
    private void ListBox_Loaded(object sender, RoutedEventArgs e)
    {
        (sender as ListBox).GetBindingExpression(Selector.SelectedItemProperty).UpdateTarget();
        ScrollStyles(sender as ListBox);
    }

    /// <summary>
    /// Every keystroke is buffered in CurrentlyModifiedName; the pivot name itself is not touched
    /// yet.
    /// </summary>
    private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
    {
        var tb = sender as TextBox;
        ViewModels.ViewModelsFactory.PivotTableSideBarViewModel.CurrentlyModifiedName = tb.Text;
    }

    /// <summary>
    /// Commits the buffered name only when it differs, so leaving the box unchanged does not
    /// reassign it.
    /// </summary>
    private void TextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
        if (ViewModels.ViewModelsFactory.PivotTableSideBarViewModel.PivotOptions.Name != ViewModels.ViewModelsFactory.PivotTableSideBarViewModel.CurrentlyModifiedName)
            ViewModels.ViewModelsFactory.PivotTableSideBarViewModel.PivotOptions.Name = ViewModels.ViewModelsFactory.PivotTableSideBarViewModel.CurrentlyModifiedName;
    }

    /// <summary>
    /// Quits only while browsing and while focus stays inside this sidebar. Focus leaving the
    /// sidebar, for example to pick cells, keeps the session alive.
    /// </summary>
    private void Range_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
        if (in_browse_mode && IsKeyboardFocusWithin)
        {
            QuitSelectRefMode(e.NewFocus);
        }
    }
}
