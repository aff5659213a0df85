/*
 * Manages modal dialogs that can close for a while, so the user can pick a cell reference on the
 * sheet or see a child dialog, and then come back with their state. ShowDialog is the hub. After a
 * dialog closes, it either starts a reference browse (when WantsBrowseForArgs is set) or pops the
 * stored_data stack and rebuilds the previous dialog from its type and IStatefulDialog state. A
 * browse shows a modeless reference dialog and puts the native library into select-reference mode.
 * It then waits for the BrowseForArgFinishing and BrowseForArgFinished events, whose handlers
 * restore the original sheet and shape and reopen the saved dialog with the picked text. All state
 * is static, so one plain and one Ex browse dialog are tracked at a time.
 */
using Spreadsheet.Dialogs;
using Spreadsheet.EventSources;
using static Spreadsheet.ViewModels.ViewModelsFactory;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using static ExcelLibInterop.ExcelLib;

namespace Spreadsheet.Services
{
    internal class DialogService
    {
        /// <summary>
        /// Saved dialogs waiting to be rebuilt, newest on top. Each entry holds the state, type,
        /// owner and apply callback of a dialog closed to make way for a child or a browse.
        /// ShowChildDialog pushes null as a placeholder that ShowStoredDialog pops without
        /// reopening anything.
        /// </summary>
        static Stack<DialogData> stored_data = new Stack<DialogData>();
        /// <summary>
        /// While true, a closing dialog does not pop and reopen a stored entry. It is set when a
        /// browse starts and cleared in OnBrowseForArgFinished, so the entry pushed for the browse
        /// stays on the stack until the browse ends.
        /// </summary>
        static bool dontRestoreDialogs = false;

        /// <summary>
        /// Sheet and drawing index captured when a browse starts; -1 for the shape means none was
        /// selected.
        /// </summary>
        private static int active_sheet = -1;
        private static int selected_shape = -1;

        /// <summary>
        /// Checked after the modal dialog closes. If true, the dialog's state is saved and a
        /// reference browse starts instead of restoring a stored dialog.
        /// </summary>
        internal static bool WantsBrowseForArgs { get; set; } = false;
        internal static BrowseForReferenceMode BrowseForArgsMode { get; set; }
        /// <summary>apply runs on the instance that closes with OK: a rebuilt one after a reference browse.</summary>
        internal static bool? ShowDialog(Window dialog, Object sender = null, Action<Window> apply = null)
        {
            // Cleared before showing, so only a request made while this dialog is open triggers a
            // browse afterwards.
            WantsBrowseForArgs = false;
            // Walks up the visual tree from sender to its enclosing Window. A null sender, or a
            // tree with no Window above it, falls back to the main window.
            var parent = sender as DependencyObject;
            while (!(parent is Window) && parent != null)
                parent = VisualTreeHelper.GetParent(parent);
            if (parent == null)
            {
                parent = Application.Current.MainWindow;
            }
            dialog.Owner = parent as Window;
            // Blocks until the dialog closes. Apply runs only for a true result, so a false or
            // null result skips it.
            var ret = dialog.ShowDialog();
            if (ret == true)
                apply?.Invoke(dialog);

            // The browse dialog is modeless, so each pass returns at once. The loop repeats only
            // if WantsBrowseForArgs is set again during that call. A dialog without
            // IStatefulDialog gets no browse, and the request is dropped.
            if (WantsBrowseForArgs == true)
            {
                while (WantsBrowseForArgs == true)
                {
                    WantsBrowseForArgs = false;
                    if (dialog is IStatefulDialog s)
                    {
                        var stored = new DialogData();
                        stored.data = s.StoreState();
                        stored.dialog_type = dialog.GetType();
                        stored.parent = dialog.Owner;
                        // Falls back to the owner resolved above when the dialog had none.
                        if (stored.parent == null)
                            stored.parent = parent as Window;
                        stored.apply = apply;
                        stored_data.Push(stored);

                        // Set before the browse is shown, so no dialog closing during the browse
                        // pops this entry.
                        dontRestoreDialogs = true;
                        ShowBrowseForReferenceDialog(stored.data as CommonBrowseForRefsState, stored.parent);
                    }
                }
            }
            else if (stored_data.Count > 0 && !dontRestoreDialogs)
            {
                ShowStoredDialog(ret);
            }
            // Makes WPF re-evaluate command CanExecute states now that the modal window is gone.
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
            return ret;
        }


        /// <summary>
        /// Saves current_dialog's state, closes it, and shows dialog modally. When the child
        /// closes, ShowDialog's restore branch pops the entry and rebuilds current_dialog with the
        /// child's result. No apply is saved. If current_dialog is not IStatefulDialog, nothing is
        /// shown.
        /// </summary>
        internal static void ShowChilDialogAndHideCurrent(Window dialog, Window current_dialog)
        {
            if (current_dialog is IStatefulDialog s)
            {
                var stored = new DialogData();
                stored.data = s.StoreState();
                stored.dialog_type = current_dialog.GetType();
                stored.parent = current_dialog.Owner;
                stored_data.Push(stored);
                current_dialog.Close();
                ShowDialog(dialog, stored.parent);
            }
        }
        /// <summary>
        /// Shows dialog without closing current_dialog. The null pushed first is consumed by the
        /// restore branch when the child closes, so nothing gets rebuilt. Owner lookup starts at
        /// current_dialog's owner, and a null result is returned as false.
        /// </summary>
        internal static bool ShowChildDialog(Window dialog, Window current_dialog)
        {
            var stored = new DialogData();
            stored_data.Push(null);
            return ShowDialog(dialog, current_dialog?.Owner) == true ? true : false;
        }
        /// <summary>
        /// Unsubscribes itself first, so it runs once per browse. If the user switched sheets, it
        /// selects the original sheet and reselects the drawing captured at browse start. Example:
        /// a browse starts on sheet 0 with shape 3 and the user moves to sheet 2; sheet 0 is
        /// selected and shape 3 reselected.
        /// </summary>
        static void OnBrowseForArgFinishing(object sender, EventArgs e)
        {
            GlobalControlEvents.BrowseForArgFinishing -= OnBrowseForArgFinishing;
            if (active_sheet != Spreadsheet.ViewModels.ViewModelsFactory.SheetsViewModel.SelectedSheet)
            {
                Spreadsheet.ViewModels.ViewModelsFactory.SheetsViewModel.SelectedSheet = active_sheet;
                if (selected_shape >= 0)
                {
                    ExcelLibInterop.ExcelLib.SelectObject(selected_shape);
                }
            }
            selected_shape = -1;
        }
        /// <summary>
        /// Ends the browse started by ShowDialog. It drops all three handlers, pops the entry
        /// pushed before the browse, and builds a fresh instance of the saved type. That instance
        /// gets the browser's text as FieldText, and RestoreState receives false as the result.
        /// </summary>
        static void OnBrowseForArgFinished(object sender, EventArgs e)
        {
            GlobalControlEvents.ActiveSheetChanged -= GlobalControlEvents_ActiveSheetChanged;
            GlobalControlEvents.BrowseForArgFinishing -= OnBrowseForArgFinishing;
            GlobalControlEvents.BrowseForArgFinished -= OnBrowseForArgFinished;
            var stored = stored_data.Pop();
            var instance = (Window)Activator.CreateInstance(stored.dialog_type);
            var sd = instance as IStatefulDialog;
            var data = stored.data as CommonBrowseForRefsState;
            data.FieldText = browseForArgsDialog.BrowserText;
            sd.RestoreState(data, false);
            instance.Owner = stored.parent;
            instance.WindowStartupLocation = WindowStartupLocation.Manual;
            browseForArgsDialog = null;
            // Leaves select-reference mode and lets later closings restore stored dialogs again.
            // BrowseForArgsMode goes back to Relative for the next browse.
            ExcelLibInterop.ExcelLib.QuitSelectRefMode();
            dontRestoreDialogs = false;
            BrowseForArgsMode = BrowseForReferenceMode.Relative;
            // Shown modally with the saved apply, so apply runs on this rebuilt instance, and a
            // new browse request can repeat the cycle.
            ShowDialog(instance, stored.parent, stored.apply);
        }
        /// <summary>
        /// Returns false without showing anything when state is null, as happens when the saved
        /// state is not a CommonBrowseForRefsState.
        /// </summary>
        static bool ShowBrowseForReferenceDialog(CommonBrowseForRefsState state, Window Parent)
        {
            if (state == null)
                return false;

            // Remembered so OnBrowseForArgFinishing can return to this sheet and drawing.
            active_sheet = Spreadsheet.ViewModels.ViewModelsFactory.SheetsViewModel.SelectedSheet;
            selected_shape = ExcelLibInterop.ExcelLib.getSelectedDrawingIndex();

            browseForArgsDialog = new BrowseForReferenceDialog(BrowseForArgsMode);
            // Name resolution is off only in AbsoluteFull mode.
            browseForArgsDialog.ResolveNames = BrowseForArgsMode != BrowseForReferenceMode.AbsoluteFull;

            // Width and position come from the hidden dialog so the browse appears where it was;
            // height is left to the dialog.
            browseForArgsDialog.Width = state.WindowRect.Width;
            browseForArgsDialog.Top = state.WindowRect.Top;
            browseForArgsDialog.Left = state.WindowRect.Left;
            browseForArgsDialog.Title = state.Title;
            // Text is made to start with '=': empty becomes '=' (also written back to state), 'A1'
            // becomes '=A1', and '=SUM(A1)' is kept.
            if (string.IsNullOrEmpty(state.FieldText))
                state.FieldText = "=";
            if (!state.FieldText.StartsWith("="))
                browseForArgsDialog.BrowserText = "=" + state.FieldText;
            else
                browseForArgsDialog.BrowserText = state.FieldText;
            browseForArgsDialog.Owner = Parent;
            browseForArgsDialog.WindowStartupLocation = WindowStartupLocation.Manual;
            browseForArgsDialog.InitialSheetName = SheetsViewModel.SelectedSheetItem.Name;
            // Modeless, so the user can click cells. The text box is filled after Show, with the
            // caret at the end, e.g. 3 for '=A1'.
            browseForArgsDialog.Show();
            browseForArgsDialog.Browser.txtBox.Text = browseForArgsDialog.BrowserText;
            browseForArgsDialog.Browser.txtBox.SelectionStart = browseForArgsDialog.BrowserText.Length;
            // Absolute references are used for Absolute and AbsoluteFull; the 3D flag here is set
            // only for AbsoluteFull.
            ExcelLibInterop.ExcelLib.EnterSelectRefMode(browseForArgsDialog.BrowserText, browseForArgsDialog.InitialSheetName, browseForArgsDialog.Browser.txtBox.SelectionStart, true, UsesAbsoluteReferences(BrowseForArgsMode), BrowseForArgsMode == BrowseForReferenceMode.AbsoluteFull, browseForArgsDialog.ResolveNames);

            // ActiveSheetChanged is hooked before BrowseForArgStarted is raised, and the finish
            // handlers after it. Each finish handler removes itself when it runs.
            GlobalControlEvents.ActiveSheetChanged += GlobalControlEvents_ActiveSheetChanged;
            Spreadsheet.EventSources.GlobalControlEvents.OnBrowseForArgStarted(null, EventArgs.Empty);
            GlobalControlEvents.BrowseForArgFinished += OnBrowseForArgFinished;
            GlobalControlEvents.BrowseForArgFinishing += OnBrowseForArgFinishing;
            return true;
        }
        /// <summary>
        /// Builds a modeless browse dialog from caller parameters, 400 wide and centered on the
        /// main window, and returns it. Unlike the private overload, it neither enters
        /// select-reference mode nor hooks events here.
        /// </summary>
        internal static BrowseForReferenceDialog ShowBrowseForReferenceDialog(BrowseForReferenceDialogParameters parameters)
        {
            if (parameters == null)
                throw new ArgumentNullException(nameof(parameters));
            active_sheet = Spreadsheet.ViewModels.ViewModelsFactory.SheetsViewModel.SelectedSheet;
            selected_shape = ExcelLibInterop.ExcelLib.getSelectedDrawingIndex();
            browseForArgsDialog = new BrowseForReferenceDialog(parameters.Mode);
            browseForArgsDialog.Use3DReferences = parameters.Use3DReferences;
            browseForArgsDialog.ResolveNames = parameters.ResolveNames;
            browseForArgsDialog.Title = parameters.Title;
            browseForArgsDialog.Width = 400;
            browseForArgsDialog.Owner = Application.Current.MainWindow;
            browseForArgsDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            browseForArgsDialog.InitialSheetName = SheetsViewModel.SelectedSheetItem.Name;
            var text = parameters.FieldText;
            if (string.IsNullOrEmpty(text))
                text = "=";
            browseForArgsDialog.BrowserText = text.StartsWith("=") ? text : "=" + text;
            // Clears the field only if it still refers to this dialog, so closing an older browse
            // does not null out a newer one.
            var shownDialog = browseForArgsDialog;
            shownDialog.Closed += (s, e) =>
            {
                if (browseForArgsDialog == shownDialog)
                    browseForArgsDialog = null;
            };

            browseForArgsDialog.Show();
            browseForArgsDialog.Browser.txtBox.Text = browseForArgsDialog.BrowserText;
            browseForArgsDialog.Browser.txtBox.SelectionStart = browseForArgsDialog.BrowserText.Length;
            return browseForArgsDialog;
        }

        /// <summary>
        /// Same setup for the Ex dialog, plus browse-button visibility. Each handler is removed
        /// before it is added, so repeated calls leave one subscription.
        /// </summary>
        internal static BrowseForReferenceDialogEx ShowBrowseForReferenceDialogEx(BrowseForReferenceDialogParameters parameters)
        {
            if (parameters == null)
                throw new ArgumentNullException(nameof(parameters));

            active_sheet = SheetsViewModel.SelectedSheet;
            selected_shape = ExcelLibInterop.ExcelLib.getSelectedDrawingIndex();
            
            browseForArgsDialogEx = new BrowseForReferenceDialogEx(parameters.Mode);
            browseForArgsDialogEx.Use3DReferences = parameters.Use3DReferences;
            browseForArgsDialogEx.ResolveNames = parameters.ResolveNames;
            browseForArgsDialogEx.Title = parameters.Title;
            browseForArgsDialogEx.Width = 400;
            browseForArgsDialogEx.Owner = Application.Current.MainWindow;
            browseForArgsDialogEx.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            browseForArgsDialogEx.InitialSheetName = SheetsViewModel.SelectedSheetItem.Name;

            var text = parameters.FieldText;
            if (string.IsNullOrEmpty(text))
                text = "=";
            browseForArgsDialogEx.BrowserText = text.StartsWith("=") ? text : "=" + text;
            browseForArgsDialogEx.IsBrowseButtonVisible = parameters.IsBrowseButtonVisible;
            browseForArgsDialogEx.Show();
            
            browseForArgsDialogEx.Browser.txtBox.Text = browseForArgsDialogEx.BrowserText;
            browseForArgsDialogEx.Browser.txtBox.SelectionStart = browseForArgsDialogEx.BrowserText.Length;

            // Attach GlobalControlEvents handlers for sheet change support
            GlobalControlEvents.ActiveSheetChanged -= GlobalControlEvents_ActiveSheetChanged;
            GlobalControlEvents.ActiveSheetChanged += GlobalControlEvents_ActiveSheetChanged;
            GlobalControlEvents.BrowseForArgFinished -= OnBrowseForReferenceDialogExFinished;
            GlobalControlEvents.BrowseForArgFinished += OnBrowseForReferenceDialogExFinished;
            
            return browseForArgsDialogEx;
        }

        /// <summary>
        /// BrowseForArgFinished also serves the plain browse flow, so events from other senders are
        /// ignored.
        /// </summary>
        static void OnBrowseForReferenceDialogExFinished(object sender, EventArgs e)
        {
            if (!(sender is Dialogs.BrowseForReferenceDialogEx))
                return;

            GlobalControlEvents.ActiveSheetChanged -= GlobalControlEvents_ActiveSheetChanged;
            GlobalControlEvents.BrowseForArgFinished -= OnBrowseForReferenceDialogExFinished;
            browseForArgsDialogEx = null;
        }

        /// <summary>
        /// Open browse dialogs or null. The sheet-change handler uses them to decide whether and
        /// how to re-enter select-reference mode.
        /// </summary>
        static BrowseForReferenceDialog browseForArgsDialog = null;
        static BrowseForReferenceDialogEx browseForArgsDialogEx = null;

        /// <summary>
        /// On a sheet switch during a browse, leaves and re-enters the native select-reference mode
        /// with the current text and caret, then raises BrowseForArgStarted again. The plain dialog
        /// wins if both are open, and its RefMode is first reset to BrowseForArgsMode. The 3D flag
        /// is set when Use3DReferences is on or the mode is AbsoluteFull.
        /// </summary>
        static void GlobalControlEvents_ActiveSheetChanged(object sender, EventArgs e)
        {
            if (browseForArgsDialog == null && browseForArgsDialogEx == null)
                return;

            ExcelLibInterop.ExcelLib.QuitSelectRefMode();

            if (browseForArgsDialog != null)
            {
                browseForArgsDialog.RefMode = BrowseForArgsMode;
                var mode = browseForArgsDialog.RefMode;
                ExcelLibInterop.ExcelLib.EnterSelectRefMode(browseForArgsDialog.BrowserText, browseForArgsDialog.InitialSheetName, browseForArgsDialog.Browser.txtBox.SelectionStart, true, UsesAbsoluteReferences(mode), browseForArgsDialog.Use3DReferences || mode == BrowseForReferenceMode.AbsoluteFull, browseForArgsDialog.ResolveNames);
            }
            else if (browseForArgsDialogEx != null)
            {
                var mode = browseForArgsDialogEx.RefMode;
                ExcelLibInterop.ExcelLib.EnterSelectRefMode(browseForArgsDialogEx.BrowserText, browseForArgsDialogEx.InitialSheetName, browseForArgsDialogEx.Browser.txtBox.SelectionStart, true, UsesAbsoluteReferences(mode), browseForArgsDialogEx.Use3DReferences || mode == BrowseForReferenceMode.AbsoluteFull, browseForArgsDialogEx.ResolveNames);
            }
            GlobalControlEvents.OnBrowseForArgStarted(null, EventArgs.Empty);
        }

        /// <summary>
        /// True for Absolute and AbsoluteFull; any other mode, such as Relative, gives false.
        /// </summary>
        private static bool UsesAbsoluteReferences(BrowseForReferenceMode mode)
        {
            return mode == BrowseForReferenceMode.AbsoluteFull || mode == BrowseForReferenceMode.Absolute;
        }

        /// <summary>
        /// Pops one entry; a null placeholder is consumed with nothing reopened. Otherwise it
        /// rebuilds the dialog from its type through Activator.CreateInstance, which needs a
        /// parameterless constructor. The rebuilt dialog gets ret so it can react to the child's
        /// result. Always returns true.
        /// </summary>
        static bool ShowStoredDialog(bool? ret)
        {
            var prev_data = stored_data.Pop();
            if (prev_data != null)
            {
                var instance = (Window)Activator.CreateInstance(prev_data.dialog_type);
                var sd = instance as IStatefulDialog;
                sd.RestoreState(prev_data.data, ret);
                instance.Owner = prev_data.parent;
                instance.WindowStartupLocation = WindowStartupLocation.Manual;
                // Queued on the owner's dispatcher rather than shown inline, so the ShowDialog
                // call that got here returns before the rebuilt dialog starts its own modal loop.
                prev_data.parent.Dispatcher.BeginInvoke(() =>
                {
                    ShowDialog(instance, prev_data.parent);
                });
            }
            return true;
        }

    }
}
