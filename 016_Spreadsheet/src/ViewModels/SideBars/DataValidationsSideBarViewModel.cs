/*
 * Drives a spreadsheet side bar that lists the active sheet's data validation rules and edits one
 * rule at a time. The list is rebuilt from ExcelLib into DVUIItem rows with a title, details, a
 * short dropdown preview and range addresses. Editing wraps the rule in a
 * DataValidationOptionsDialogViewModel; Apply, Remove and Cancel all finish through CancelChanges,
 * which resets the shared editing flags. While the side bar is visible it listens to global sheet,
 * selection and reference-browsing events, and it outlines the edited rule's ranges on the active
 * sheet. Quick-add types either write a preset rule at once or open the editor with preset values.
 */
using ExcelLibInterop;
using QuareFen.Localization.Resources;
using QuareFen.Wpf.Controls;
using MiraLor;
using OfficeSuite.Localization.Resources;
using Spreadsheet.EventSources;
using Spreadsheet.Services;
using Spreadsheet.Utils;
using Spreadsheet.ViewModels.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Spreadsheet.ViewModels.SideBars
{
    /// <summary>
    /// View model bound by the side bar view; every property setter raises PropertyChanged only
    /// when the value actually changes.
    /// </summary>
    public class DataValidationsSideBarViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private bool _isSidebarEnabled = true;
        public ICommand ApplyChangesCommand => new DelegateCommand(o => ApplyChanges());
        public ICommand CancelChangesCommand => new DelegateCommand(o => CancelChanges());
        public ICommand CloseEditingCommand => new DelegateCommand(o => CloseEditing());

        public ICommand RemoveEditedRuleCommand => new DelegateCommand(o => RemoveEditedRule());
        /// <summary>
        /// The command parameter is handed on unchanged as the add type, so the view must bind a
        /// DVAddType value to it.
        /// </summary>
        public ICommand AddNewDataValidationCommand => new DelegateCommand((param) =>
            {
                DoAddNewDataValidation(param);
            });

        public ICommand RemoveAllDataValidaitonsCommand => new DelegateCommand(obj => DoRemoveAllDataValidations());


        public DataValidationsSideBarViewModel()
        {

        }

        public DataValidationOptionsDialogViewModel EditedDVVM => _editedDVVM;

        /// <summary>
        /// Switches between the editing title and the list title; the IsEditing setter raises the
        /// change for this derived property.
        /// </summary>
        public string SideBarTitle => IsEditing ? OfficeStrings.DV_EditDataValidation : OfficeStrings.sbtDataValidations;

        public bool IsSidebarEnabled
        {
            get
            {
                return _isSidebarEnabled;
            }

            set
            {
                if (value != _isSidebarEnabled)
                {
                    _isSidebarEnabled = value;
                    RaisePropertyChanged("IsSidebarEnabled");
                    // Asks WPF to re-query command availability, so buttons pick up the new
                    // enabled state without waiting for other input.
                    CommandManager.InvalidateRequerySuggested();
                }
            }
        }


        private bool _isVisible;
        public bool IsVisible
        {
            get => _isVisible;

            // Visibility drives the event subscription: hiding discards any edit in progress and
            // detaches from global events, and showing re-enables the panel and attaches again.
            set
            {
                if (value != _isVisible)
                {
                    _isVisible = value;

                    RaisePropertyChanged("IsVisible");
                    if (!_isVisible)
                    {
                        CancelChanges();
                        UnsubscribeFromGlobalEvents();
                    }
                    else
                    {
                        // Re-enabled here in case the panel was hidden while a reference browse
                        // had disabled it.
                        IsSidebarEnabled = true;
                        SubscribeToGlobalEvents();
                    }
                }
            }
        }

        private DataValidationUIOptions _editedItem;
        public DataValidationUIOptions EditedItem
        {
            get => _editedItem;

            set
            {
                if (value != _editedItem)
                {
                    _editedItem = value;

                    RaisePropertyChanged(nameof(EditedItem));
                }
            }
        }

        private bool _isEditing;
        public bool IsEditing
        {
            get => _isEditing;

            // Raises the title and highlight flags as well, because both are computed from
            // IsEditing.
            set
            {
                if (value != _isEditing)
                {
                    _isEditing = value;

                    RaisePropertyChanged(nameof(IsEditing));
                    RaisePropertyChanged(nameof(SideBarTitle));
                    RaisePropertyChanged(nameof(HasValidationRangeHighlights));
                }
            }
        }

        // When true (and the sidebar was already open when editing started), apply/cancel should
        // keep the sidebar open in its list mode instead of closing it.
        private bool _editingStartedWithVisibleSidebar;
        /// <summary>
        /// True only while a rule is being edited, so the field's stale value is ignored once
        /// editing ends.
        /// </summary>
        internal bool EditingStartedWithVisibleSidebar => IsEditing && _editingStartedWithVisibleSidebar;
        /// <summary>
        /// Set by Edit only when the caller asked for it and the side bar was not already open;
        /// ApplyChanges and RemoveEditedRule read it to close the side bar afterwards.
        /// </summary>
        private bool _closeSidebarAfterApply;
        /// <summary>
        /// Editor for the rule being changed; null whenever no edit is in progress, and Apply and
        /// Remove return early in that case.
        /// </summary>
        private DataValidationOptionsDialogViewModel _editedDVVM;

        /// <summary>
        /// Replaced wholesale by UpdateFromModel rather than changed in place, so bindings follow
        /// the property change notice.
        /// </summary>
        private ObservableCollection<DVUIItem> _dataValidations;
        public ObservableCollection<DVUIItem> DataValidations => _dataValidations;
        private ObservableCollection<ReferenceProperties> _validationRangeHighlights = new ObservableCollection<ReferenceProperties>();
        /// <summary>
        /// True between the BrowseForArgStarted and BrowseForArgFinished events; while set, range
        /// highlights are hidden so they don't cover the sheet during reference picking.
        /// </summary>
        private bool _isBrowsingForReference;
        public ObservableCollection<ReferenceProperties> ValidationRangeHighlights => _validationRangeHighlights;
        /// <summary>
        /// Highlights show only while editing, outside of reference browsing, and when at least one
        /// range of the rule lies on the active sheet.
        /// </summary>
        public bool HasValidationRangeHighlights => IsEditing && !_isBrowsingForReference && _validationRangeHighlights.Count > 0;

        private DVUIItem _selectedDataValidation;
        private bool _isSubscribedToGlobalEvents;
        public DVUIItem SelectedDataValidation
        {
            get => _selectedDataValidation;
            // Choosing a row also selects its ranges in the sheet, using the sheet-qualified
            // address; clearing the choice to null leaves the sheet selection as it is.
            set
            {
                if (value != _selectedDataValidation)
                {
                    _selectedDataValidation = value;

                    if (_selectedDataValidation != null)
                    {
                        ExcelLib.Select(_selectedDataValidation.SelectionAddress, true);
                    }

                    RaisePropertyChanged(nameof(SelectedDataValidation));
                }
            }
        }

        public void Initialize(ExcelViewModel parent)
        {
        }

        /// <summary>
        /// Only detaches events; the flag check in UnsubscribeFromGlobalEvents makes a call here
        /// harmless if the side bar is already hidden.
        /// </summary>
        public void Shutdown(ExcelViewModel parent)
        {
            UnsubscribeFromGlobalEvents();
        }

        private void SubscribeToGlobalEvents()
        {
            // Guard flag keeps handlers from being attached twice, which would run each handler
            // once per duplicate subscription.
            if (_isSubscribedToGlobalEvents)
                return;

            GlobalControlEvents.ActiveSheetChanged += GlobalControlEvents_ActiveSheetChanged;
            // A validations update reuses the sheet-change handler, since both only need the list
            // rebuilt and the highlights redrawn.
            GlobalControlEvents.ValidationsUpdated += GlobalControlEvents_ActiveSheetChanged;
            GlobalControlEvents.SelectionChanged += GlobalControlEvents_SelectionChanged;
            GlobalControlEvents.BrowseForArgStarted += GlobalControlEvents_BrowseForArgStarted;
            GlobalControlEvents.BrowseForArgFinished += GlobalControlEvents_BrowseForArgFinished;
            _isSubscribedToGlobalEvents = true;
        }

        private void UnsubscribeFromGlobalEvents()
        {
            if (!_isSubscribedToGlobalEvents)
                return;

            GlobalControlEvents.ActiveSheetChanged -= GlobalControlEvents_ActiveSheetChanged;
            GlobalControlEvents.ValidationsUpdated -= GlobalControlEvents_ActiveSheetChanged;
            GlobalControlEvents.SelectionChanged -= GlobalControlEvents_SelectionChanged;
            GlobalControlEvents.BrowseForArgStarted -= GlobalControlEvents_BrowseForArgStarted;
            GlobalControlEvents.BrowseForArgFinished -= GlobalControlEvents_BrowseForArgFinished;
            _isSubscribedToGlobalEvents = false;
        }

        /// <summary>
        /// Rebuilds the list for the now active sheet; highlights are redrawn only during an edit
        /// because they track the edited rule.
        /// </summary>
        private void GlobalControlEvents_ActiveSheetChanged(object sender, EventArgs e)
        {
            UpdateFromModel();
            if (IsEditing)
            {
                UpdateValidationRangeHighlights();
            }

        }

        /// <summary>
        /// A selection change can move or scroll the grid, so highlight rectangles are recomputed
        /// from fresh range coordinates.
        /// </summary>
        private void GlobalControlEvents_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (IsEditing)
            {
                UpdateValidationRangeHighlights();
            }
        }

        /// <summary>
        /// Disables the panel while the user picks a reference in the sheet, and hides the
        /// highlights through the browsing flag.
        /// </summary>
        private void GlobalControlEvents_BrowseForArgStarted(object sender, EventArgs e)
        {
            _isBrowsingForReference = true;
            IsSidebarEnabled = false;
            RaisePropertyChanged(nameof(HasValidationRangeHighlights));
        }

        /// <summary>
        /// Clears the browsing flag before rebuilding, so HasValidationRangeHighlights is true
        /// again if any rectangles remain.
        /// </summary>
        private void GlobalControlEvents_BrowseForArgFinished(object sender, EventArgs e)
        {
            _isBrowsingForReference = false;
            IsSidebarEnabled = true;
            UpdateValidationRangeHighlights();
        }

        private void RaisePropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        private string GenerateDescription(DataValidationUIOptions opt)
        {
            return GetTitleString(opt);
        }

        private string GenerateDetails(DataValidationUIOptions opt)
        {
            return GetDetailsString(opt);
        }

        /// <summary>
        /// Builds the condition text for comparison rules; only Between and NotBetween use the
        /// second value, and any other operator yields an empty string.
        /// </summary>
        private string GetOperatorDetailsString(OperatorType oper, string value1, string value2)
        {
            switch (oper)
            {
                case OperatorType.Equal:
                    return string.Format(OfficeStrings.DV_Detail_OT_Equal, value1);
                case OperatorType.NotEqual:
                    return string.Format(OfficeStrings.DV_Detail_OT_NotEqual, value1);
                case OperatorType.LessThan:
                    return string.Format(OfficeStrings.DV_Detail_OT_LessThan, value1);
                case OperatorType.GreaterThan:
                    return string.Format(OfficeStrings.DV_Detail_OT_GreaterThan, value1);
                case OperatorType.LessThanOrEqual:
                    return string.Format(OfficeStrings.DV_Detail_OT_LessThanOrEqual, value1);
                case OperatorType.GreaterThanOrEqual:
                    return string.Format(OfficeStrings.DV_Detail_OT_GreaterThanOrEqual, value1);
                case OperatorType.BetweenXandY:
                    return string.Format(OfficeStrings.DV_Detail_OT_Between, value1, value2);
                case OperatorType.NotBetweenXandY:
                    return string.Format(OfficeStrings.DV_Detail_OT_NotBetween, value1, value2);
                default:
                    return string.Empty;
            }
        }

        private List<DVPreviewEntry> GeneratePreviewEntries(DataValidationUIOptions opt)
        {
            return GetPreviewEntries(opt);
        }

        /// <summary>
        /// Preview covers only dropdown lists with literal entries; formula-sourced lists, other
        /// rule types and null give an empty list.
        /// </summary>
        private List<DVPreviewEntry> GetPreviewEntries(DataValidationUIOptions opt)
        {
            if (opt == null || opt.ValidationType != DVType.List || IsFormulaListSource(opt))
                return new List<DVPreviewEntry>();

            var listEntries = GetListEntries(opt).ToList();
            // Shows at most three entries and then a counter for the rest: for entries a;b;c;d;e
            // this gives a, b, c and "+2".
            var previewEntries = listEntries
                .Take(3)
                .Select(entry => CreatePreviewEntry(opt, entry))
                .ToList();

            if (listEntries.Count > previewEntries.Count)
            {
                previewEntries.Add(new DVPreviewEntry
                {
                    Text = $"+{listEntries.Count - previewEntries.Count}",
                });
            }

            return previewEntries;
        }

        /// <summary>
        /// Matches colors by exact string equality with the list entry; entries without a match get
        /// a transparent background and no foreground brush.
        /// </summary>
        private DVPreviewEntry CreatePreviewEntry(DataValidationUIOptions item, string entry)
        {
            ColoredListValue coloredEntry = item.ColoredListValues?.FirstOrDefault(coloredEntry => coloredEntry.Value == entry);

            return new DVPreviewEntry
            {
                Text = entry,
                Background = coloredEntry?.HasBackground == true ? ToBrush(coloredEntry.Background) : Brushes.Transparent,
                Foreground = coloredEntry?.HasForeground == true ? ToBrush(coloredEntry.Foreground) : null,
                HasForeground = coloredEntry?.HasForeground == true
            };
        }

        /// <summary>
        /// Splits on the current culture's list separator, for example ";" or ",", and drops blank
        /// or whitespace-only pieces; kept pieces are not trimmed, so " b" stays " b". The sequence
        /// is lazy and re-splits on each enumeration.
        /// </summary>
        private IEnumerable<string> GetListEntries(DataValidationUIOptions item)
        {
            if (item == null || string.IsNullOrEmpty(item.Value1) || IsFormulaListSource(item))
                return Enumerable.Empty<string>();

            string separator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;
            return item.Value1
                .Split(new[] { separator }, StringSplitOptions.None)
                .Where(entry => !string.IsNullOrWhiteSpace(entry));
        }

        /// <summary>
        /// A list whose source starts with "=" is a formula or range reference, so its entries
        /// cannot be read from the text.
        /// </summary>
        private bool IsFormulaListSource(DataValidationUIOptions item)
        {
            return item != null && !string.IsNullOrEmpty(item.Value1) && item.Value1[0] == '=';
        }

        /// <summary>
        /// Unpacks a 0xAARRGGBB value, alpha in the top byte: 0xFF2C7BE5 gives A=255, R=44, G=123,
        /// B=229. ColorToUInt32 packs in the same order.
        /// </summary>
        private Brush ToBrush(uint color)
        {
            return new SolidColorBrush(Color.FromArgb((byte)(color >> 24), (byte)(color >> 16), (byte)(color >> 8), (byte)color));
        }

        /// <summary>
        /// Creates a fresh row per rule returned by ExcelLib, with Parent set to this object; Edit
        /// relies on that Parent to tell existing rules from new ones.
        /// </summary>
        internal void UpdateFromModel()
        {
            var dvs = ExcelLib.GetDataValidations();

            ObservableCollection<DVUIItem> res = new ObservableCollection<DVUIItem>();
            foreach (var item in dvs)
            {

                res.Add(new DVUIItem
                {
                    Parent = this,
                    Item = item,
                    Title = GenerateDescription(item),
                    Details = GenerateDetails(item),
                    PreviewEntries = GeneratePreviewEntries(item),
                    Address = FormatRangesForDisplay(item.Ranges),
                    SelectionAddress = FormatRangesForSelection(item.Ranges)
                });
            }
            _dataValidations = res;
            RaisePropertyChanged(nameof(DataValidations));
        }

        /// <summary>
        /// Display form drops the sheet part of each range and joins them with the culture list
        /// separator, so Sheet1!A1:B2 and Sheet1!D4 become A1:B2;D4 when the separator is ";".
        /// </summary>
        private string FormatRangesForDisplay(IEnumerable<string> ranges)
        {
            return string.Join(CultureInfo.CurrentCulture.TextInfo.ListSeparator, ranges.Select(StripSheetName));
        }

        /// <summary>
        /// Keeps the full addresses, because the selection must still be resolvable against the
        /// right sheet.
        /// </summary>
        private string FormatRangesForSelection(IEnumerable<string> ranges)
        {
            return string.Join(CultureInfo.CurrentCulture.TextInfo.ListSeparator, ranges);
        }

        /// <summary>
        /// Cuts at the last "!", so anything before it is treated as the sheet name; a range
        /// without "!" is returned unchanged.
        /// </summary>
        private string StripSheetName(string range)
        {
            if (string.IsNullOrEmpty(range))
                return range;

            int sheetSeparatorIndex = range.LastIndexOf('!');
            return sheetSeparatorIndex >= 0 ? range.Substring(sheetSeparatorIndex + 1) : range;
        }

        /// <summary>
        /// Prefers the editor's in-progress ranges over the stored ones, so the outline follows
        /// edits before they are applied. Ranges on other sheets, and ranges whose coordinates
        /// cannot be read, are skipped, but each highlight keeps the range's index in the full
        /// list, so skipped ranges leave gaps in the numbering. Outside editing the result is an
        /// empty collection.
        /// </summary>
        private void UpdateValidationRangeHighlights()
        {
            var newHighlights = new ObservableCollection<ReferenceProperties>();
            if (IsEditing)
            {
                if (EditedItem?.Ranges != null)
                {
                    var editedRanges = _editedDVVM?.ModifiedData?.Ranges ?? EditedItem.Ranges;
                    Color highlightColor = GetValidationHighlightColor();
                    // Without an active sheet name no range can be matched, so every range is
                    // skipped.
                    string activeSheetName = ViewModelsFactory.SheetsViewModel.SelectedSheetItem?.Name;
                    for (int index = 0; index < editedRanges.Count; index++)
                    {
                        if (string.IsNullOrWhiteSpace(activeSheetName) || !ExcelLib.IsRangeInSheet(editedRanges[index], activeSheetName))
                            continue;

                        Rect rect = GetRangeBoundingBox(editedRanges[index]);
                        if (!rect.IsEmpty)
                        {
                            newHighlights.Add(new ReferenceProperties(index, highlightColor, rect, 0, 0, false));
                        }
                    }
                }
            }

            // Assigns a new collection rather than editing the old one; both notices are needed
            // since the Has flag depends on the count.
            _validationRangeHighlights = newHighlights;
            RaisePropertyChanged(nameof(ValidationRangeHighlights));
            RaisePropertyChanged(nameof(HasValidationRangeHighlights));
        }

        /// <summary>
        /// Skips the notices when already empty, so repeated cancels don't trigger needless view
        /// updates.
        /// </summary>
        private void ClearValidationRangeHighlights()
        {
            if (_validationRangeHighlights.Count == 0)
                return;

            _validationRangeHighlights = new ObservableCollection<ReferenceProperties>();
            RaisePropertyChanged(nameof(ValidationRangeHighlights));
            RaisePropertyChanged(nameof(HasValidationRangeHighlights));
        }

        private void EditedDVVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of the editor's ranges moves the outlines; other option edits leave
            // them as they are.
            if (e.PropertyName == "DVRanges")
            {
                UpdateValidationRangeHighlights();
            }
        }

        /// <summary>
        /// Any failure to build or measure the range returns Rect.Empty, which the caller treats as
        /// "do not highlight". The interop range is disposed whether or not measuring succeeds.
        /// </summary>
        private Rect GetRangeBoundingBox(string range)
        {
            try
            {
                using (var excelRange = new ExcelLibInterop.ExcelRange(range))
                {
                    return ExcelLibInterface.GetRangeCooridantes(excelRange);
                }
            }
            catch
            {
                return Rect.Empty;
            }
        }

        /// <summary>
        /// Uses the application's MainAppBrush when it exists as a solid brush, otherwise a fixed
        /// fallback color.
        /// </summary>
        private Color GetValidationHighlightColor()
        {
            return Application.Current?.Resources["MainAppBrush"] is SolidColorBrush brush
                ? brush.Color
                : Color.FromRgb(44, 123, 229);
        }

        /// <summary>
        /// Refreshes the list only when the removal reports success; on failure the list stays as
        /// it was.
        /// </summary>
        internal void Delete(DVUIItem dVUIItem)
        {
            if (ExcelLib.RemoveDataValidation(dVUIItem.Item))
                UpdateFromModel();
        }

        internal void Edit(DVUIItem dVUIItem, bool? editingStartedWithVisibleSidebar = null, bool closeSidebarAfterApply = false, DVAddType addType = DVAddType.None)
        {
            // Rows built by UpdateFromModel or EditActiveCellValidation carry this object as
            // Parent; rows from DoAddNewDataValidation have no Parent, so they count as new rules.
            bool isNewRule = !ReferenceEquals(dVUIItem.Parent, this);
            // When the caller doesn't say, the side bar's current visibility decides whether
            // finishing the edit should leave it open.
            _editingStartedWithVisibleSidebar = editingStartedWithVisibleSidebar
                ?? SideBarsService.IsSideBarVisible("DataValidationsSideBar");
            _closeSidebarAfterApply = closeSidebarAfterApply && !_editingStartedWithVisibleSidebar;

            // Detaches from the previous editor before replacing it, so an old editor's range
            // changes no longer redraw the highlights.
            UnsubscribeEditedDataValidation();
            _editedDVVM = new DataValidationOptionsDialogViewModel(dVUIItem.Item, !(addType == DVAddType.List))
            {
                IsSideBar = true,
                IsNewRule = isNewRule
            };
            // Only the List quick-add opens straight into browsing for the list source; that add
            // type also passes false as the editor's second argument.
            _editedDVVM.ShouldBrowseListSourceOnLoad = addType == DVAddType.List;
            _editedDVVM.PropertyChanged += EditedDVVM_PropertyChanged;
            if (isNewRule)
            {
                // A new rule with no overlapping existing rule gets null old ranges in the editor,
                // not an empty list.
                if (dVUIItem.Item.OldRanges == null || dVUIItem.Item.OldRanges.Count == 0)
                {
                    _editedDVVM.ModifiedData.OldRanges = null;
                }
            }
            // EditedItem and IsEditing must be set before the highlight pass, which returns an
            // empty set while either is missing.
            EditedItem = dVUIItem.Item;
            IsEditing = true;

            UpdateValidationRangeHighlights();
            RaisePropertyChanged("EditedDVVM");
        }

        /// <summary>
        /// Refreshes the list first, then edits the rule at the active cell; when that cell has no
        /// validation nothing happens and the editing state is unchanged.
        /// </summary>
        public void EditActiveCellValidation(bool closeSidebarAfterApply = false, bool? editingStartedWithVisibleSidebar = null)
        {
            UpdateFromModel();
            DataValidationUIOptions item;
            using (ExcelRange activeRange = ExcelLib.ActiveRange)
            {
                item = ExcelLib.GetDataValidation(activeRange.ActiveCell, false);
            }
            if (item == null)
                return;

            Edit(new DVUIItem
            {
                Parent = this,
                Item = item,
                Title = GenerateDescription(item),
                Details = GenerateDetails(item),
                PreviewEntries = GeneratePreviewEntries(item),
                Address = FormatRangesForDisplay(item.Ranges),
                SelectionAddress = FormatRangesForSelection(item.Ranges)
            },
            editingStartedWithVisibleSidebar,
            closeSidebarAfterApply);
        }

        /// <summary>
        /// New rules that overlap existing ones need confirmation first; declining leaves the
        /// editor open with its changes.
        /// </summary>
        internal void ApplyChanges()
        {
            if (_editedDVVM == null)
                return;

            if (_editedDVVM.IsNewRule && !ConfirmReplaceExistingDataValidations(EditedItem))
                return;

            if (_editedDVVM.DoApplyChange())
            {
                // Read before CancelChanges, which resets the field to false.
                bool closeSidebarAfterApply = _closeSidebarAfterApply;
                CancelChanges();
                UpdateFromModel();

                if (closeSidebarAfterApply)
                {
                    SideBarsService.DoCloseSideBar("DataValidationsSideBar");
                }
            }
        }

        /// <summary>
        /// Resets every piece of editing state; besides explicit cancels it also runs after a
        /// successful apply or remove and when the side bar is hidden.
        /// </summary>
        internal void CancelChanges()
        {
            IsEditing = false;
            _editingStartedWithVisibleSidebar = false;
            _closeSidebarAfterApply = false;
            _isBrowsingForReference = false;
            UnsubscribeEditedDataValidation();
            _editedDVVM = null;
            ClearValidationRangeHighlights();
        }

        internal void CloseEditing()
        {
            // Must be read before CancelChanges, because clearing IsEditing turns
            // EditingStartedWithVisibleSidebar false.
            bool closePanel = !EditingStartedWithVisibleSidebar;
            CancelChanges();
            if (closePanel)
            {
                SideBarsService.DoCloseSideBar("DataValidationsSideBar");
            }
        }

        /// <summary>
        /// Follows the same path as ApplyChanges but deletes the edited rule, and asks for no
        /// confirmation here.
        /// </summary>
        internal void RemoveEditedRule()
        {
            if (_editedDVVM == null)
                return;

            if (_editedDVVM.DoRemoveEditedRule())
            {
                bool closeSidebarAfterApply = _closeSidebarAfterApply;
                CancelChanges();
                UpdateFromModel();

                if (closeSidebarAfterApply)
                {
                    SideBarsService.DoCloseSideBar("DataValidationsSideBar");
                }
            }
        }

        /// <summary>
        /// Picks a text color for a header palette color: compares the brightness of the background
        /// with two entries of the main palette, at headerIdx*5 and headerIdx*5+4 (45 and 49 for
        /// index 9), and returns whichever differs more. With background 200, top 240 and bottom
        /// 40, the differences are 40 and 160, so the bottom color wins; ties also go to the
        /// bottom. If any of the three colors is missing it returns 0.
        /// </summary>
        private uint CalcForeground(int headerIdx)
        {
            Color? topRow = MainPaletteColorAt(headerIdx * 5);
            Color? bottomRow = MainPaletteColorAt(headerIdx * 5 + 4);
            Color? backgroundColor = HeaderPaletteColorAt(headerIdx);

            if (topRow == null || bottomRow == null || backgroundColor == null)
                return 0;

            int backgroundBrightness = Brightness((Color)backgroundColor);
            int bottomBrightness = Brightness((Color)bottomRow);
            int topBrightness = Brightness((Color)topRow);

            return ColorToUInt32(Math.Abs(backgroundBrightness - bottomBrightness) < Math.Abs(backgroundBrightness - topBrightness) ? (Color)topRow : (Color)bottomRow);
        }

        private static Color? HeaderPaletteColorAt(int index)
        {
            return PaletteColorAt(ViewModelsFactory.DocumentViewModelOrNull?.Theme?.ThemeColorsViewModel?.HeaderPaletteColors, index);
        }

        private static Color? MainPaletteColorAt(int index)
        {
            return PaletteColorAt(ViewModelsFactory.DocumentViewModelOrNull?.Theme?.ThemeColorsViewModel?.MainPaletteColors, index);
        }

        /// <summary>
        /// Returns null for a negative index, a null palette or an index past the end, so callers
        /// need no range checks.
        /// </summary>
        private static Color? PaletteColorAt(IEnumerable<ColorItem> palette, int index)
        {
            if (index < 0)
                return null;

            return palette?.ElementAtOrDefault(index)?.Color;
        }

        /// <summary>
        /// Weighted brightness on the 0 to 255 scale; the weights sum to 1, so white gives
        /// sqrt(255² × 1.0) = 255 and black gives 0.
        /// </summary>
        private static int Brightness(Color c)
        {
            return (int)Math.Sqrt(c.R * c.R * 0.241 + c.G * c.G * 0.691 + c.B * c.B * 0.068);
        }

        /// <summary>
        /// Preset rules skip the editor and are written directly, after the same overlap
        /// confirmation the editor uses.
        /// </summary>
        private void ApplyPredefinedDataValidation(DVUIItem item)
        {
            if (!ConfirmReplaceExistingDataValidations(item.Item))
                return;

            if (ExcelLib.SetDataValidation(item.Item, false))
            {
                UpdateFromModel();
            }
        }

        /// <summary>
        /// Only asks when the rule carries old ranges, meaning the selection already had a
        /// validation; otherwise it proceeds without prompting.
        /// </summary>
        private bool ConfirmReplaceExistingDataValidations(DataValidationUIOptions item)
        {
            if (item?.OldRanges == null || item.OldRanges.Count == 0)
                return true;

            return GaldeTix.Show(OfficeStrings.DV_Replace_Existing_DV, InternationalStrings.Sheets, GaldeTixButton.YesNo) == GaldeTixResult.Yes;
        }

        private void DoRemoveAllDataValidations()
        {
            if (ExcelLib.RemoveAllDataValidations())
            {
                UpdateFromModel();
            }
        }

        /// <summary>
        /// Packs ARGB into one value, alpha in the top byte, matching the layout ToBrush unpacks.
        /// </summary>
        private static uint ColorToUInt32(Color color)
        {
            return (uint)color.A << 24 | (uint)color.R << 16 | (uint)color.G << 8 | color.B;
        }

        private void UnsubscribeEditedDataValidation()
        {
            if (_editedDVVM != null)
                _editedDVVM.PropertyChanged -= EditedDVVM_PropertyChanged;
        }

        /// <summary>
        /// Widens the selection first, then checks whether a validation already exists there; if
        /// one does, the selection is copied into OldRanges, which later triggers the replace
        /// confirmation. Each part of a multi-part selection adds its full address, and the
        /// top-left cell of the first part is kept for the SpecificValue rule. Casting addType
        /// unboxes it, so it must hold a DVAddType value.
        /// </summary>
        internal void DoAddNewDataValidation(object addType, bool? editingStartedWithVisibleSidebar = null, bool closeSidebarAfterApply = false)
        {
            ExcelLib.ExpandSelectionForNewDataValidation();
            DataValidationUIOptions currentDVItem = ExcelLib.GetDataValidation(false);
            DVAddType dvType = (DVAddType)addType;
            DVUIItem item = new DVUIItem();
            item.Item = new DataValidationUIOptions();
            item.Item.SheetName = ViewModelsFactory.SheetsViewModel.SelectedSheetItem?.Name;
            List<string> selectionRanges = new List<string>();
            string topLeftCellRange = null;
            using (ExcelRange selectedRange = ExcelLib.ActiveRange)
            {
                // A null active range gives no parts, so the new rule gets an empty range list and
                // no top-left cell.
                foreach (ExcelRange range in selectedRange?.Ranges ?? new List<ExcelRange>())
                {
                    // Each sub-range is disposed once its addresses have been read.
                    using (range)
                    {
                        if (topLeftCellRange == null)
                        {
                            using (ExcelRange topLeftCell = new ExcelRange(range.TopLeft))
                            {
                                topLeftCellRange = topLeftCell.Address;
                            }
                        }

                        selectionRanges.Add(range.FullAddress);
                    }
                }
            }
            item.Item.Ranges = selectionRanges;
            // The copy is separate from Ranges, so later edits to Ranges don't change OldRanges.
            if (currentDVItem != null)
                item.Item.OldRanges = new List<string>(item.Item.Ranges);
            // Some add types open the editor with preset values; NonNegative, NonZero and the
            // month, year and today date presets are applied at once without it.
            switch (dvType)
            {
                case DVAddType.List:
                    item.Item.ValidationType = DVType.List;
                    Edit(item, editingStartedWithVisibleSidebar, closeSidebarAfterApply, dvType);
                    break;
                case DVAddType.Other:
                    item.Item.ValidationType = DVType.Any;
                    Edit(item, editingStartedWithVisibleSidebar, closeSidebarAfterApply);
                    break;
                case DVAddType.NonNegative:
                    item.Item.ValidationType = DVType.Decimal;
                    item.Item.Operator = OperatorType.GreaterThanOrEqual;
                    item.Item.Value1 = "0";
                    item.Item.ErrorMessageTitle = OfficeStrings.DV_InvalidNumber;
                    item.Item.ErrorMessageBody = OfficeStrings.DV_ErrorNumberMustBeNonNegative;
                    ApplyPredefinedDataValidation(item);
                    break;
                case DVAddType.NonZero:
                    item.Item.ValidationType = DVType.Decimal;
                    item.Item.Operator = OperatorType.NotEqual;
                    item.Item.Value1 = "0";
                    item.Item.ErrorMessageTitle = OfficeStrings.DV_InvalidNumber;
                    item.Item.ErrorMessageBody = OfficeStrings.DV_ErrorNumberMustBeDifferentThanZero;
                    ApplyPredefinedDataValidation(item);
                    break;
                case DVAddType.SpecificValue:
                    // Builds a custom formula that starts with the top-left cell, for a top-left
                    // address B2 the text =B2=, and the user completes the compared value in the
                    // editor. With no selection nothing is added.
                    if (topLeftCellRange != null)
                    {
                        item.Item.ValidationType = DVType.Custom;
                        item.Item.Value1 = $"={topLeftCellRange}=";
                        Edit(item, editingStartedWithVisibleSidebar, closeSidebarAfterApply);
                    }
                    break;
                // Reuses dropdown values already on the active cell when they have a source text,
                // filling in missing ranges and sheet name from the selection; otherwise two
                // colored default options are used.
                case DVAddType.None:
                case DVAddType.ValueList:
                    DataValidationUIOptions existingDropdownData;
                    using (ExcelRange activeRange = ExcelLib.ActiveRange)
                    {
                        existingDropdownData = ExcelLib.BuildDropdownData(activeRange.ActiveCell);
                    }
                    if (HasDropdownValues(existingDropdownData))
                    {
                        if (existingDropdownData.Ranges == null || existingDropdownData.Ranges.Count == 0)
                            existingDropdownData.Ranges = item.Item.Ranges;
                        if (string.IsNullOrEmpty(existingDropdownData.SheetName))
                            existingDropdownData.SheetName = item.Item.SheetName;
                        // Old ranges always come from the selection check above, replacing
                        // whatever the dropdown data carried.
                        existingDropdownData.OldRanges = item.Item.OldRanges;
                        item.Item = existingDropdownData;
                    }
                    else
                    {
                        InitializeDefaultDropdownValues(item.Item);
                    }
                    item.Item.ValidationType = DVType.List;
                    Edit(item, editingStartedWithVisibleSidebar, closeSidebarAfterApply, dvType);
                    break;
                case DVAddType.BeforeDate:
                    item.Item.ValidationType = DVType.Date;
                    item.Item.Operator = OperatorType.LessThan;
                    Edit(item, editingStartedWithVisibleSidebar, closeSidebarAfterApply);
                    break;
                case DVAddType.LastMonth:
                    item.Item.ValidationType = DVType.Custom;
                    // The number picks a preset date formula; GetDetailsString maps 0 to 4 to last
                    // month, this month, last year, this year and today.
                    item.Item.PredefinedFormulaType = 0;
                    item.Item.ErrorMessageTitle = OfficeStrings.DV_InvalidDate;
                    item.Item.ErrorMessageBody = OfficeStrings.DV_ErrorDateMustBeWithinLastMonth;
                    ApplyPredefinedDataValidation(item);
                    break;

                case DVAddType.ThisMonth:
                    item.Item.ValidationType = DVType.Custom;
                    item.Item.PredefinedFormulaType = 1;
                    item.Item.ErrorMessageTitle = OfficeStrings.DV_InvalidDate;
                    item.Item.ErrorMessageBody = OfficeStrings.DV_ErrorDateMustBeWithinThisMonth;
                    ApplyPredefinedDataValidation(item);
                    break;
                case DVAddType.LastYear:
                    item.Item.ValidationType = DVType.Custom;
                    item.Item.PredefinedFormulaType = 2;
                    item.Item.ErrorMessageTitle = OfficeStrings.DV_InvalidDate;
                    item.Item.ErrorMessageBody = OfficeStrings.DV_ErrorDateMustBeWithinLastYear;
                    ApplyPredefinedDataValidation(item);
                    break;
                case DVAddType.ThisYear:
                    item.Item.ValidationType = DVType.Custom;
                    item.Item.PredefinedFormulaType = 3;
                    item.Item.ErrorMessageTitle = OfficeStrings.DV_InvalidDate;
                    item.Item.ErrorMessageBody = OfficeStrings.DV_ErrorDateMustBeWithinThisYear;
                    ApplyPredefinedDataValidation(item);
                    break;
                case DVAddType.Today:
                    item.Item.ValidationType = DVType.Custom;
                    item.Item.PredefinedFormulaType = 4;
                    item.Item.ErrorMessageTitle = OfficeStrings.DV_InvalidDate;
                    item.Item.ErrorMessageBody = OfficeStrings.DV_ErrorDateMustBeToday;
                    ApplyPredefinedDataValidation(item);
                    break;
            }

            // Runs for every add type, including the ones that change nothing, so focus always
            // returns to the main view.
            GlobalControlEvents.OnMainViewShouldTakeFocus(this, EventArgs.Empty);
        }

        private bool HasDropdownValues(DataValidationUIOptions data)
        {
            return data != null && !string.IsNullOrWhiteSpace(data.Value1);
        }

        /// <summary>
        /// Joins the two default options with the culture list separator, matching how
        /// GetListEntries splits them again, and colors them from two fixed header palette indices.
        /// </summary>
        private void InitializeDefaultDropdownValues(DataValidationUIOptions item)
        {
            item.ValidationType = DVType.List;
            item.Value1 = string.Join(CultureInfo.CurrentCulture.TextInfo.ListSeparator, OfficeStrings.DefaultDropDownOption1, OfficeStrings.DefaultDropDownOption2);

            const int DefaultDropDownOption1HeaderPaletteIndex = 9;
            const int DefaultDropDownOption2HeaderPaletteIndex = 4;

            item.ColoredListValues =
            [
                BuildDefaultDropdownValue(OfficeStrings.DefaultDropDownOption1, DefaultDropDownOption1HeaderPaletteIndex),
                BuildDefaultDropdownValue(OfficeStrings.DefaultDropDownOption2, DefaultDropDownOption2HeaderPaletteIndex),
            ];
        }

        /// <summary>
        /// Without a theme palette color the option has no colors at all; with one, the foreground
        /// is picked by CalcForeground for contrast.
        /// </summary>
        private ColoredListValue BuildDefaultDropdownValue(string value, int headerIdx)
        {
            Color? backgroundColor = HeaderPaletteColorAt(headerIdx);
            if (backgroundColor == null)
            {
                return new ColoredListValue
                {
                    Value = value,
                };
            }

            return new ColoredListValue
            {
                Value = value,
                Background = ColorToUInt32((Color)backgroundColor),
                Foreground = CalcForeground(headerIdx),
                HasBackground = true,
                HasForeground = true,
            };
        }

        /// <summary>
        /// A custom rule with a preset date formula is titled as a date rule; any exception, such
        /// as a null item, falls back to the generic title.
        /// </summary>
        private string GetTitleString(DataValidationUIOptions item)
        {
            try
            {
                if (item.ValidationType == DVType.Custom && item.PredefinedFormulaType > -1)
                {
                    return OfficeStrings.DV_Date;
                }

                return GetRuleTypeName(item.ValidationType);
            }
            catch
            {
                return OfficeStrings.ttDataValidation;
            }
        }


        /// <summary>
        /// Checks run in order: lists, preset dates, other custom formulas, no-restriction rules,
        /// and finally the comparison text built from the rule's operator and values. A preset
        /// number outside 0 to 4 falls through to the custom formula text.
        /// </summary>
        private string GetDetailsString(DataValidationUIOptions item)
        {
            try
            {
                if (item.ValidationType == DVType.List)
                {
                    return GetListDetailsString(item);
                }

                if (item.ValidationType == DVType.Custom && item.PredefinedFormulaType > -1)
                {
                    switch (item.PredefinedFormulaType)
                    {
                        case 0:
                            return OfficeStrings.OSM_AdvancedSearch_Date_LastMonth;
                        case 1:
                            return OfficeStrings.OSM_AdvancedSearch_Date_ThisMonth;
                        case 2:
                            return OfficeStrings.OSM_AdvancedSearch_Date_LastYear;
                        case 3:
                            return OfficeStrings.OSM_AdvancedSearch_Date_ThisYear;
                        case 4:
                            return OfficeStrings.OSM_CalendarDatePickerToday;
                    }
                }

                if (item.ValidationType == DVType.Custom)
                {
                    return string.Format(OfficeStrings.DV_Detail_CustomFormula, item.Value1);
                }

                if (item.ValidationType == DVType.Any)
                {
                    return OfficeStrings.DV_Detail_NoRestrictions;
                }

                OperatorType oper = item.ValidationType != DVType.Custom && item.ValidationType != DVType.List
                    ? item.Operator
                    : OperatorType.NotBetweenXandY;
                return GetOperatorDetailsString(oper, item.Value1, item.Value2);
            }
            catch
            {
                return OfficeStrings.ttDataValidation;
            }
        }

        private string GetRuleTypeName(DVType validationType)
        {
            switch (validationType)
            {
                case DVType.Any:
                    return OfficeStrings.DV_None;
                case DVType.Whole:
                    return OfficeStrings.DV_Whole;
                case DVType.Decimal:
                    return OfficeStrings.DV_Decimal;
                case DVType.List:
                    return OfficeStrings.DV_DropdownListDescription;
                case DVType.Date:
                    return OfficeStrings.DV_Date;
                case DVType.Time:
                    return OfficeStrings.DV_Time;
                case DVType.TextLength:
                    return OfficeStrings.DV_TextLength;
                case DVType.Custom:
                    return OfficeStrings.DV_Custom;
            }
            return OfficeStrings.ttDataValidation;
        }

        /// <summary>
        /// Formula sources show their formula, lists with no usable entries show a notice, and
        /// lists with literal entries return empty text because the preview chips already show
        /// them.
        /// </summary>
        private string GetListDetailsString(DataValidationUIOptions item)
        {
            if (IsFormulaListSource(item))
                return string.Format(OfficeStrings.DV_Detail_ListSource, item.Value1);
            if (!GetListEntries(item).Any())
                return OfficeStrings.DV_DropdownListNoEntries;
            return string.Empty;
        }
    }
}
