/*
 * Drives the state of the spreadsheet's row, column, cell and table context menus: which insert or
 * insert-paste items are shown, the titles of the insert and data-validation items, and the
 * hyperlink item states. EvaluateContextMenuProperties is called with the menu's resource name and
 * dispatches to a per-menu handler. That handler raises change notifications and may compute the
 * paste region, then restores the user's selection. The mouse commands later preview that paste
 * region while the pointer is over the insert-paste item and restore the selection when it leaves.
 * Global clipboard, copy/cut and shared-settings events reset or set the flag that hides
 * insert-paste after a paste.
 */
using ExcelLibInterop;
using OfficeSuite;
using Prism.Commands;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.TextFormatting;
using Spreadsheet.Utils;

namespace Spreadsheet.ViewModels
{
    public class ContextMenuViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Three visibilities that handlers set as a group: InsertRowContextMenuVisibility and
        /// InsertRowPasteVisibility are shown only when a paste region was computed, and
        /// InsertVisibility is shown otherwise.
        /// </summary>
        private Visibility insertRowContextMenuVisibility = Visibility.Collapsed;
        private Visibility insertRowPasteVisibility = Visibility.Collapsed;
        /// <summary>
        /// The selection's full address, saved before CalcPasteRegion moves the active range, so
        /// the handlers and the mouse-leave command can put it back.
        /// </summary>
        private string currentRange;
        /// <summary>
        /// The full address of the computed paste region, which the mouse-enter command selects as
        /// a preview.
        /// </summary>
        private string calculatedPasteRange;
        private Visibility insertVisibility = Visibility.Visible;
        /// <summary>
        /// Set by the insert-paste click so that the mouse-leave that follows keeps the paste
        /// selection instead of restoring currentRange. Mouse-leave always resets it.
        /// </summary>
        private bool dontChange = false;
        private bool clipBoardChanged = true;
        /// <summary>
        /// True once an insert-paste has been done for the current clipboard content. While true,
        /// the handlers skip the paste-region calculation and show the plain insert items.
        /// </summary>
        private bool clipboardDataPasted = false;
        /// <summary>
        /// Lazily filled caches. null means "not read yet"; UpdateHyperlinkProperties resets both
        /// to null.
        /// </summary>
        private bool? hasActiveCellHyperlink;
        private bool? hasAnyHyperlink;

        public event PropertyChangedEventHandler PropertyChanged;

        public string DropDownContextMenuCommandParameter => "ContextMenu";

        /// <summary>
        /// Picks the title from the active cell's validation. With several rules it returns the
        /// plural validations title. With one real validation type it returns "edit". With none, or
        /// when the lookup failed, it returns "create drop-down list".
        /// </summary>
        public string DropDownContextMenuTitle
        {
            get
            {
                var dataValidationUIOptions = GetActiveCellValidation();
                if (dataValidationUIOptions?.IsMultipleRules == true)
                    return OfficeSuite.Localization.Resources.OfficeStrings.sbtDataValidations;

                if (dataValidationUIOptions != null && dataValidationUIOptions.ValidationType != DVType.NoneOrNotApplicable)
                    return OfficeSuite.Localization.Resources.OfficeStrings.DV_EditDataValidation;

                return OfficeSuite.Localization.Resources.OfficeStrings.DV_CreateDropdownList;
            }
        }
        /// <summary>
        /// True for any non-null options, including those whose type is NoneOrNotApplicable. It is
        /// false when GetActiveCellValidation swallowed an exception.
        /// </summary>
        public bool HasAnyDataValidation => GetActiveCellValidation() != null;

        /// <summary>
        /// Must run before the commands are bound, since they stay null until here. It is paired
        /// with Shutdown, which detaches the same handler methods.
        /// </summary>
        internal void Initialize(ExcelViewModel mainModel)
        {
            this.MouseInsertMenuEnter = new DelegateCommand<object>(this.HandleMouseInsertMenuEnter);
            this.MouseInsertMenuLeave = new DelegateCommand<object>(this.HandleMouseInsertMenuLeave);
            this.MouseInsertPasteClick = new DelegateCommand<object>(this.HandleMouseInsertPasteClick);

            EventSources.GlobalControlEvents.ClipboardChanged += this.GlobalControlEvents_ClipboardChanged;
            EventSources.GlobalControlEvents.CopyCutRangeChanged += this.GlobalControlEvents_CopyCutRangeChanged;
            EventSources.GlobalControlEvents.SharedSettingsChanged += this.GlobalControlEvents_SharedSettingsChanged;
            EventSources.GlobalControlEvents.ObjectSelected += this.GlobalControlEvents_OnObjectSelected;
            EventSources.GlobalControlEvents.SelectedObjectNeedsRedraw += this.GlobalControlEvents_OnSelectedObjectNeedsRedraw;
        }

        internal void Shutdown(ExcelViewModel mainModel)
        {
            this.MouseInsertMenuEnter = new DelegateCommand<object>(this.HandleMouseInsertMenuEnter);
            this.MouseInsertMenuLeave = new DelegateCommand<object>(this.HandleMouseInsertMenuLeave);
            this.MouseInsertPasteClick = new DelegateCommand<object>(this.HandleMouseInsertPasteClick);

            EventSources.GlobalControlEvents.ClipboardChanged -= this.GlobalControlEvents_ClipboardChanged;
            EventSources.GlobalControlEvents.CopyCutRangeChanged -= this.GlobalControlEvents_CopyCutRangeChanged;
            EventSources.GlobalControlEvents.SharedSettingsChanged -= this.GlobalControlEvents_SharedSettingsChanged;
            EventSources.GlobalControlEvents.ObjectSelected -= this.GlobalControlEvents_OnObjectSelected;
            EventSources.GlobalControlEvents.SelectedObjectNeedsRedraw -= this.GlobalControlEvents_OnSelectedObjectNeedsRedraw;
        }

        /// <summary>
        /// Keeps clipboardDataPasted as the inverse of the shared CanInsertPaste setting, so a
        /// paste recorded through the shared settings also hides insert-paste here.
        /// </summary>
        void GlobalControlEvents_SharedSettingsChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ExcelSharedSettings.InsertPasteSettings))
                this.clipboardDataPasted = !ExcelSharedSettings.InsertPasteSettings.CanInsertPaste;
        }

        /// <summary>
        /// A new copy or cut source allows insert-paste again, both in the shared settings and
        /// locally, and forces the next menu opening to treat the clipboard as changed.
        /// </summary>
        private void GlobalControlEvents_CopyCutRangeChanged(object sender)
        {
            ExcelSharedSettings.InsertPasteSettings = new CanInsertPasteCellsSetting() { CanInsertPaste = true };
            this.clipBoardChanged = true;
            this.clipboardDataPasted = false;
        }

        void GlobalControlEvents_ClipboardChanged(object sender)
        {
            this.clipBoardChanged = true;
            this.clipboardDataPasted = false;
        }

        void GlobalControlEvents_OnObjectSelected(object? sender, EventSources.IntEventArgs args)
        {
            UpdateHyperlinkProperties();
        }

        private void GlobalControlEvents_OnSelectedObjectNeedsRedraw(object sender, EventArgs e)
        {
            UpdateHyperlinkProperties();
        }

        /// <summary>
        /// Marks the paste as done and publishes CanInsertPaste = false. It also sets dontChange so
        /// that the mouse-leave fired after the click leaves the pasted region selected.
        /// </summary>
        void HandleMouseInsertPasteClick(object obj)
        {
            this.dontChange = true;
            this.clipboardDataPasted = true;
            ExcelSharedSettings.InsertPasteSettings = new CanInsertPasteCellsSetting() { CanInsertPaste = false };
        }

        public bool InsertPasteOccured
        {
            get
            {
                return this.clipboardDataPasted;
            }
            set
            {
                this.clipboardDataPasted = value;
            }
        }

        /// <summary>
        /// Restores the selection saved by the last context-menu handler, unless an insert-paste
        /// click just happened. Either way dontChange is cleared, so it affects only one leave.
        /// </summary>
        void HandleMouseInsertMenuLeave(object obj)
        {
            if (!this.dontChange)
            {
                ExcelLib.ActiveRange = new ExcelRange(this.currentRange);
            }
            this.dontChange = false;
        }

        /// <summary>
        /// Previews the paste target by selecting the region computed when the menu opened. The
        /// region is stale if no handler has computed one yet.
        /// </summary>
        void HandleMouseInsertMenuEnter(object obj)
        {
            ExcelLib.ActiveRange = new ExcelRange(this.calculatedPasteRange);
        }

        public void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Refreshes the insert titles and the drop-down items first. Then, if paste is available
        /// and nothing has been pasted yet, it computes the paste region, records it and restores
        /// the original selection. Example: with A1:B2 selected, the computed region becomes
        /// calculatedPasteRange and A1:B2 is selected again.
        /// </summary>
        void handleRowContextMenu()
        {
            UpdateRowsProperties();
            UpdateDropDownProperties();

            if ((ViewModelsFactory.SelectionViewModel.InternalPasteVisible == Visibility.Visible) && (this.clipboardDataPasted == false))
            {
                // Must be captured before CalcPasteRegion, because the code reads the resulting
                // region from ActiveRange right after the call.
                this.currentRange = ExcelLib.ActiveRange.FullAddress;

                bool r = false;
                if (this.clipBoardChanged)
                {
                    r = ExcelLib.CalcPasteRegion(true, false, false, SelectionViewModel.ClipboardPasteType);
                    // Cleared after the first calculation following a clipboard change. Both
                    // branches make the same call.
                    this.clipBoardChanged = false;
                }
                else
                {
                    r = ExcelLib.CalcPasteRegion(true, false, false, SelectionViewModel.ClipboardPasteType);
                }

                if (r)
                {
                    // An entire-row paste region shows the insert-paste variant. A partial region
                    // shows the row insert menu variant instead.
                    if (ExcelLib.ActiveRange.IsEntireRow)
                    {
                        InsertRowContextMenuVisibility = Visibility.Collapsed;
                        InsertRowPasteVisibility = Visibility.Visible;
                    }
                    else
                    {
                        InsertRowContextMenuVisibility = Visibility.Visible;
                        InsertRowPasteVisibility = Visibility.Collapsed;
                    }
                    InsertVisibility = Visibility.Collapsed;
                    this.calculatedPasteRange = ExcelLib.ActiveRange.FullAddress;
                    ExcelLib.ActiveRange = new ExcelRange(this.currentRange);
                    return;
                }
            }
            // Reached when paste is unavailable, already done, or the region calculation failed.
            // In those cases only the plain insert item shows.
            InsertRowContextMenuVisibility = Visibility.Collapsed;
            InsertRowPasteVisibility = Visibility.Collapsed;
            InsertVisibility = Visibility.Visible;
        }

        /// <summary>
        /// Same flow as handleRowContextMenu, but it tests IsEntireColumn. It drives the same
        /// row-named visibility properties.
        /// </summary>
        void handleColumnContextMenu()
        {
            UpdateRowsProperties();
            UpdateDropDownProperties();

            if ((ViewModelsFactory.SelectionViewModel.InternalPasteVisible == Visibility.Visible) && (this.clipboardDataPasted == false))
            {
                bool r = false;
                this.currentRange = ExcelLib.ActiveRange.FullAddress;
                if (this.clipBoardChanged)
                {
                    r = ExcelLib.CalcPasteRegion(true, false, false, SelectionViewModel.ClipboardPasteType);
                    this.clipBoardChanged = false;
                }
                else
                {
                    r = ExcelLib.CalcPasteRegion(true, false, false, SelectionViewModel.ClipboardPasteType);
                }

                if (r)
                {
                    if (ExcelLib.ActiveRange.IsEntireColumn)
                    {
                        InsertRowContextMenuVisibility = Visibility.Collapsed;
                        InsertRowPasteVisibility = Visibility.Visible;
                    }
                    else
                    {
                        InsertRowContextMenuVisibility = Visibility.Visible;
                        InsertRowPasteVisibility = Visibility.Collapsed;
                    }
                    InsertVisibility = Visibility.Collapsed;
                    this.calculatedPasteRange = ExcelLib.ActiveRange.FullAddress;
                    ExcelLib.ActiveRange = new ExcelRange(this.currentRange);
                    return;
                }
            }

            InsertRowContextMenuVisibility = Visibility.Collapsed;
            InsertRowPasteVisibility = Visibility.Collapsed;
            InsertVisibility = Visibility.Visible;
        }

        /// <summary>
        /// The cell and structured-table menus also refresh the hyperlink items. This handler hides
        /// InsertVisibility before calculating, shows it again only if the paste path is not taken,
        /// and leaves the two row visibilities untouched.
        /// </summary>
        void handleCellContextMenu()
        {
            UpdateHyperlinkProperties();
            UpdateRowsProperties();
            UpdateDropDownProperties();

            if ((ViewModelsFactory.SelectionViewModel.InternalPasteVisible == Visibility.Visible) && (this.clipboardDataPasted == false))
            {
                bool r = false;
                InsertVisibility = Visibility.Collapsed;
                this.currentRange = ExcelLib.ActiveRange.FullAddress;
                if (this.clipBoardChanged)
                {
                    r = ExcelLib.CalcPasteRegion(true, false, false, SelectionViewModel.ClipboardPasteType);
                    this.clipBoardChanged = false;
                }
                else
                {
                    r = ExcelLib.CalcPasteRegion(true, false, false, SelectionViewModel.ClipboardPasteType);
                }

                if (r)
                {
                    this.calculatedPasteRange = ExcelLib.ActiveRange.FullAddress;
                    ExcelLib.ActiveRange = new ExcelRange(this.currentRange);
                    return;
                }
            }

            InsertVisibility = Visibility.Visible;
        }
        #region Input/Output

        /// <summary>
        /// These setters raise PropertyChanged only when the value actually changes, so handlers
        /// can assign freely.
        /// </summary>
        public Visibility InsertRowContextMenuVisibility
        {
            get
            {
                return this.insertRowContextMenuVisibility;
            }
            set
            {
                if (value != this.insertRowContextMenuVisibility)
                {
                    this.insertRowContextMenuVisibility = value;
                    this.OnPropertyChanged("InsertRowContextMenuVisibility");
                }
            }
        }

        public Visibility InsertRowPasteVisibility
        {
            get
            {
                return this.insertRowPasteVisibility;
            }
            set
            {
                if (value != this.insertRowPasteVisibility)
                {
                    this.insertRowPasteVisibility = value;
                    this.OnPropertyChanged("InsertRowPasteVisibility");
                }
            }
        }

        public Visibility InsertVisibility
        {
            get
            {
                return this.insertVisibility;
            }
            set
            {
                if (value != this.insertVisibility)
                {
                    this.insertVisibility = value;
                    this.OnPropertyChanged("InsertVisibility");
                }
            }
        }

        /// <summary>
        /// Reads ExcelLib once and then serves the cached value until the next object selection,
        /// redraw or cell context menu clears the cache.
        /// </summary>
        public bool HasActiveCellHyperlink
        {
            get
            {
                if (!hasActiveCellHyperlink.HasValue)
                {
                    hasActiveCellHyperlink = ExcelLib.ActiveRange.HasActiveCellHyperlink;
                }
                return hasActiveCellHyperlink.Value;
            }
        }

        public bool HasAnyHyperlink
        {
            get
            {
                if (!hasAnyHyperlink.HasValue)
                {
                    hasAnyHyperlink = ExcelLib.ContainsHyperlinks();
                }
                return hasAnyHyperlink.Value;
            }
        }

        public bool ChartElementNotSelected
        {
            get { return ViewModelsFactory.SelectionViewModel.ChartElementNotSelected; }
        }

        /// <summary>
        /// Offered only when no chart element is selected, a hyperlink can be set and the selection
        /// holds no hyperlinks. It queries ExcelLib on every read, bypassing the HasAnyHyperlink
        /// cache.
        /// </summary>
        public bool CanInsertShapeHyperlink
        {
            get
            {
                return ChartElementNotSelected && ExcelLib.CanSetHyperlink()
                       && !ExcelLib.ContainsHyperlinks();
            }
        }

        public bool CanEditShapeHyperlink
        {
            get { return ChartElementNotSelected && ExcelLib.CanEditHyperlink(); }
        }

        /// <summary>
        /// A multi-area selection gets the generic title. A single area of two or more rows gets
        /// the count, for example "3" for A1:A3. Anything else gets the single-row title.
        /// </summary>
        public string InsertRowsBelowTitle
        {
            get
            {
                ExcelRange activeRange = ViewModelsFactory.SelectionViewModel.ActiveRange;
                if (!activeRange.IsMultiple)
                {
                    if (activeRange.RowsCount >= 2)
                        return string.Format(OfficeSuite.Localization.Resources.OfficeStrings.InsertMultipleRowsBelow, ViewModelsFactory.SelectionViewModel.ActiveRange.RowsCount);

                    return OfficeSuite.Localization.Resources.OfficeStrings.InsertSingleRowBelow;
                }

                return OfficeSuite.Localization.Resources.OfficeStrings.InsertRowsBelow;
            }
        }

        public string InsertRowsAboveTitle
        {
            get
            {
                ExcelRange activeRange = ViewModelsFactory.SelectionViewModel.ActiveRange;
                if (!activeRange.IsMultiple)
                {
                    if (activeRange.RowsCount >= 2)
                        return string.Format(OfficeSuite.Localization.Resources.OfficeStrings.InsertMultipleRowsAbove, ViewModelsFactory.SelectionViewModel.ActiveRange.RowsCount);

                    return OfficeSuite.Localization.Resources.OfficeStrings.InsertSingleRowAbove;
                }

                return OfficeSuite.Localization.Resources.OfficeStrings.InsertRowsAbove;
            }
        }

        /// <summary>
        /// Same rule as the row titles, but it counts columns. For example, B1:D1 formats the count
        /// 3.
        /// </summary>
        private string GetInsertColumnsLeftTitle()
        {
            ExcelRange activeRange = ViewModelsFactory.SelectionViewModel.ActiveRange;
            if (!activeRange.IsMultiple)
            {
                if (activeRange.ColumnsCount >= 2)
                    return string.Format(OfficeSuite.Localization.Resources.OfficeStrings.InsertMultipleColumnsLeft, ViewModelsFactory.SelectionViewModel.ActiveRange.ColumnsCount);

                return OfficeSuite.Localization.Resources.OfficeStrings.InsertSingleColumnLeft;
            }

            return OfficeSuite.Localization.Resources.OfficeStrings.InsertColumnsLeft;
        }

        private string GetInsertColumnsRightTitle()
        {
            ExcelRange activeRange = ViewModelsFactory.SelectionViewModel.ActiveRange;
            if (!activeRange.IsMultiple)
            {
                if (activeRange.ColumnsCount >= 2)
                    return string.Format(OfficeSuite.Localization.Resources.OfficeStrings.InsertMultipleColumnsRight, ViewModelsFactory.SelectionViewModel.ActiveRange.ColumnsCount);

                return OfficeSuite.Localization.Resources.OfficeStrings.InsertSingleColumnRight;
            }

            return OfficeSuite.Localization.Resources.OfficeStrings.InsertColumnsRight;
        }

        /// <summary>
        /// On a right-to-left sheet the left and right titles are swapped, so this property returns
        /// the right-hand title text there.
        /// </summary>
        public string InsertColumnsLeftTitle => ExcelLib.IsActiveSheetRtl
                                                    ? GetInsertColumnsRightTitle()
                                                    : GetInsertColumnsLeftTitle();

        public string InsertColumnsRightTitle => ExcelLib.IsActiveSheetRtl
                                                     ? GetInsertColumnsLeftTitle()
                                                     : GetInsertColumnsRightTitle();

        /// <summary>
        /// These titles are computed on read, so the change notifications make bindings re-read
        /// them for the current selection.
        /// </summary>
        void UpdateRowsProperties()
        {
            OnPropertyChanged(nameof(InsertRowsBelowTitle));
            OnPropertyChanged(nameof(InsertRowsAboveTitle));
            OnPropertyChanged(nameof(InsertColumnsRightTitle));
            OnPropertyChanged(nameof(InsertColumnsLeftTitle));
        }

        void UpdateDropDownProperties()
        {
            OnPropertyChanged(nameof(DropDownContextMenuTitle));
            OnPropertyChanged(nameof(HasAnyDataValidation));
            OnPropertyChanged(nameof(DropDownContextMenuCommandParameter));
        }

        /// <summary>
        /// Any exception from the lookup becomes null, which callers treat as "no validation".
        /// </summary>
        private static DataValidationUIOptions GetActiveCellValidation()
        {
            try
            {
                return ExcelLib.GetDataValidation(ExcelLib.ActiveRange.ActiveCell, false);
            }
            catch { return null; }
        }

        public bool CanRemoveShapeHyperlink
        {
            get { return ChartElementNotSelected && ExcelLib.CanEditHyperlink(); }
        }

        /// <summary>
        /// Clears both hyperlink caches before notifying, so the bindings re-query ExcelLib instead
        /// of getting old cached values.
        /// </summary>
        private void UpdateHyperlinkProperties()
        {
            hasAnyHyperlink = null;
            hasActiveCellHyperlink = null;
            OnPropertyChanged(nameof(HasActiveCellHyperlink));
            OnPropertyChanged(nameof(HasAnyHyperlink));
            OnPropertyChanged(nameof(CanInsertShapeHyperlink));
            OnPropertyChanged(nameof(CanEditShapeHyperlink));
            OnPropertyChanged(nameof(CanRemoveShapeHyperlink));
            OnPropertyChanged(nameof(ChartElementNotSelected));
        }

        #endregion

        #region Actions
        public DelegateCommand<object> MouseInsertMenuEnter { get; private set; }

        public DelegateCommand<object> MouseInsertMenuLeave { get; private set; }

        public DelegateCommand<object> MouseInsertPasteClick { get; private set; }

        #endregion

        /// <summary>
        /// Names without a case are ignored and leave all state as it was. The structured-table
        /// menu reuses the cell logic.
        /// </summary>
        internal void EvaluateContextMenuProperties(string menuResourceName)
        {
            switch (menuResourceName)
            {
                case ("RowContextMenu"):
                    handleRowContextMenu();
                    break;

                case ("ColumnContextMenu"):
                    handleColumnContextMenu();
                    break;

                case ("CellContextMenu"):
                    handleCellContextMenu();
                    break;

                case ("StructuredTableContextMenu"):
                    handleCellContextMenu();
                    break;
            }
        }
    }
}
