using ExcelLibInterop;
using MiraLor;
using OfficeSuite.Localization.Resources;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Spreadsheet.Descriptors;
using QuareFen.Wpf.Utils;

namespace Spreadsheet.ViewModels.SideBars.PivotTables
{
    /// <summary>
    /// View model for the pivot table style tab
    /// </summary>
    public class PivotStyleViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The currently selected pivot style
        /// </summary>
        private PivotTableStyleItemDescription selected_style = null;

        /// <summary>
        /// A command to hide all subtotals
        /// </summary>
        private DelegateCommand hide_subtotals;

        /// <summary>
        /// A command to show subtotals
        /// </summary>
        private DelegateCommand set_subtotals;

        /// <summary>
        /// A command to hide any grand totals
        /// </summary>
        private DelegateCommand hide_grand_totals;

        /// <summary>
        /// A command to show both row and column grand totals
        /// </summary>
        private DelegateCommand set_all_grand_totals;

        /// <summary>
        /// A command to show the row grand totals
        /// </summary>
        private DelegateCommand set_row_grand_totals;

        /// <summary>
        /// A command to show the column grand totals
        /// </summary>
        private DelegateCommand set_col_grand_totals;

        /// <summary>
        /// Gets or sets the available styles
        /// </summary>
        public ObservableCollection<PivotTableStyleItemDescription> TableStyles { get; set; }

        /// <summary>
        /// Gets / sets the colelction view to be used by the definition combo box
        /// </summary>
        public ICollectionView CollectionView { get; set; }

        /// <summary>
        /// The original style data
        /// </summary>
        private PivotStyleUIData original_style_data = new PivotStyleUIData();

        /// <summary>
        /// The original grand totals data
        /// </summary>
        private PivotGrandTotalsUIData original_grand_totals_data = new PivotGrandTotalsUIData();

        /// <summary>
        /// The original subtotals data
        /// </summary>
        private PivotSubtotalsUIData original_sub_totals_data = new PivotSubtotalsUIData();

        /// <summary>
        /// The style data used for the items in the gallery. 
        /// We'll comapre it with the original data to refresh items accordingly
        /// </summary>
        private PivotStyleUIData last_preview_style_data = new PivotStyleUIData();

        /// <summary>
        /// The grand totals used for the items in the gallery
        /// </summary>
        private PivotGrandTotalsUIData last_preview_grand_totals_data = new PivotGrandTotalsUIData();

        /// <summary>
        /// The subtotals data  used for the items in the gallery
        /// </summary>
        private PivotSubtotalsUIData last_preview_sub_totals_data = new PivotSubtotalsUIData();

        /// <summary>
        /// Constructor
        /// </summary>
        public PivotStyleViewModel()
        {
            // Builds 84 gallery items, 28 each for light, medium and dark, in that order. Every
            // item starts out holding the same style data object that this view model edits.
            ObservableCollection<PivotTableStyleItemDescription> styles = new ObservableCollection<PivotTableStyleItemDescription>();

            // Light group 0. Index 0 becomes the none entry, and indexes 1 to 27 keep their index
            // as the style number. For example, i = 5 gives PivotStyleLight5.
            for (int i = 0; i < 28; ++i)
            {
                styles.Add(new PivotTableStyleItemDescription(OfficeStrings.Label_LightTableStyles, 0,
                    "PivotStyleLight{0}", i, original_style_data));
            }
            for (int i = 0; i < 28; ++i)
            {
                // Medium group 1. Numbers are shifted by one, so i = 0 gives PivotStyleMedium1 and
                // i = 27 gives PivotStyleMedium28.
                styles.Add(new PivotTableStyleItemDescription(OfficeStrings.Label_MediumTableStyles, 1,
                   "PivotStyleMedium{0}", i, original_style_data));
            }
            for (int i = 0; i < 28; ++i)
            {
                // Dark group 2 is numbered like the medium group, from PivotStyleDark1 to
                // PivotStyleDark28.
                styles.Add(new PivotTableStyleItemDescription(OfficeStrings.Label_DarkTableStyles, 2,
                   "PivotStyleDark{0}", i, original_style_data));
            }

            TableStyles = styles;
            var cv = CollectionViewSource.GetDefaultView(TableStyles);
            // Groups by each item's Group text, which is the localized label passed to the item
            // constructor. The default view is the same view for every binding to TableStyles, so
            // all of them see the grouping.
            cv.GroupDescriptions.Add(new PropertyGroupDescription("Group"));
            CollectionView = cv;

            // The hide subtotals command ignores its parameter. Of the others, only the set
            // subtotals command reads it.
            hide_subtotals = new DelegateCommand((arg) =>
            {
                DoHideSubtotals();
            });
            set_subtotals = new DelegateCommand((arg) =>
            {
                DoSetSubtotals(arg);
            });
            hide_grand_totals = new DelegateCommand((arg) =>
            {
                DoHideGrandTotals(arg);
            });
            set_all_grand_totals = new DelegateCommand((arg) =>
            {
                DoSetAllGrandTotals(arg);
            });
            set_row_grand_totals = new DelegateCommand((arg) =>
            {
                DoSetGrandTotalsByRows(arg);
            });
            set_col_grand_totals = new DelegateCommand((arg) =>
            {
                DoSetGrandTotalsByCols(arg);
            });
        }

        /// <summary>
        /// A command to hide all subtotals
        /// </summary>
        public ICommand HideSubtotalsCommand
        {
            get
            {
                return hide_subtotals;
            }
        }

        /// <summary>
        /// A command to show subtotals and the top or bottom of each group
        /// </summary>
        public ICommand SetSubtotalsCommand
        {
            get
            {
                return set_subtotals;
            }
        }

        /// <summary>
        /// A command to hide any grand total lines
        /// </summary>
        public ICommand HideGrandTotalsCommand
        {
            get
            {
                return hide_grand_totals;
            }
        }

        /// <summary>
        /// A command to show both row and column grand totals
        /// </summary>
        public ICommand SetAllGrandTotalsCommand
        {
            get
            {
                return set_all_grand_totals;
            }
        }

        /// <summary>
        /// A command to show only the row grand totals
        /// </summary>
        public ICommand SetGrandTotalsByRowsCommand
        {
            get
            {
                return set_row_grand_totals;
            }
        }

        /// <summary>
        /// A command to show only the column grand totals
        /// </summary>
        public ICommand SetGrandTotalsByColumnsCommand
        {
            get
            {
                return set_col_grand_totals;
            }
        }

        /// <summary>
        /// Checks if the styles makes no reference to basic subtotals
        /// </summary>
        public bool HasSubtotalsNone
        {
            get
            {
                // The three subtotal flags are derived from Show and OnTop, so exactly one of them
                // is true at any time.
                return !original_sub_totals_data.Show;
            }
            // An empty setter lets a two-way binding write here without error. The written value
            // is discarded and the getter keeps reading the subtotal data; changes only happen
            // through the commands.
            set
            {
            }
        }

        /// <summary>
        /// Checks if the style refers to subtotals shown at top
        /// </summary>
        public bool HasSubtotalsTop
        {
            get
            {
                return original_sub_totals_data.Show && original_sub_totals_data.OnTop;
            }
            set
            {
            }
        }

        /// <summary>
        /// Checks if the style refers to subtotals shown at bottom
        /// </summary>
        public bool HasSubtotalsBottom
        {
            get
            {
                return original_sub_totals_data.Show && !original_sub_totals_data.OnTop;
            }
            set
            {
            }
        }

        /// <summary>
        /// Checks if the style makes no reference to grand subtotals
        /// </summary>
        public bool HasGrandTotalsNone
        {
            get
            {
                // The four grand total flags cover every combination of OnCols and OnRows, so
                // exactly one is true. For example, OnRows true and OnCols false gives
                // HasGrandTotalsRows.
                return !original_grand_totals_data.OnCols && !original_grand_totals_data.OnRows;
            }
            // Written values are discarded, as with the subtotal setters; use the grand total
            // commands instead.
            set
            {
            }
        }

        /// <summary>
        /// Checks if the style refers to all grand totals
        /// </summary>
        public bool HasGrandTotalsAll
        {
            get
            {
                return original_grand_totals_data.OnCols && original_grand_totals_data.OnRows;
            }
            set
            {
            }
        }

        /// <summary>
        /// Checks if the style refers to row grand totals
        /// </summary>
        public bool HasGrandTotalsRows
        {
            get
            {
                return !original_grand_totals_data.OnCols && original_grand_totals_data.OnRows;
            }
            set
            {
            }
        }

        /// <summary>
        /// Checks if the style refers to column grand totals
        /// </summary>
        public bool HasGrandTotalsColumns
        {
            get
            {
                return original_grand_totals_data.OnCols && !original_grand_totals_data.OnRows;
            }
            set
            {
            }
        }

        /// <summary>
        /// Gets or sets the currently selected style
        /// </summary>
        public PivotTableStyleItemDescription SelectedStyle
        {
            get
            {
                return selected_style;
            }
            set
            {
                // Selecting the same item again raises no event and sends nothing to the library.
                if (value != selected_style)
                {
                    selected_style = value;
                    RaisePropertyChanged("SelectedStyle");
                    // Clearing the selection only raises the event; the style name sent to the
                    // library stays as it was.
                    if (selected_style != null)
                    {
                        original_style_data.StyleName = selected_style.InternalName;
                        // Passing false means the gallery previews are not requested again. Each
                        // item renders with its own InternalName, not the selected one.
                        ApplyChanges(false);
                    }
                }
            }
        }

        /// <summary>
        /// Gets / sets the show row headers flag
        /// </summary>
        public bool ShowRowHeaders
        {
            get
            {
                return original_style_data.ShowRowHeaders;
            }
            set
            {
                // Comparing with the current flag means an unchanged value neither raises an event
                // nor reaches the library.
                if (value != ShowRowHeaders)
                {
                    original_style_data.ShowRowHeaders = value;
                    RaisePropertyChanged("ShowRowHeaders");
                    // Header and banding flags are part of the style data every preview is drawn
                    // with, so the gallery previews are refreshed.
                    ApplyChanges(true);
                }
            }
        }

        /// <summary>
        /// Gets / sets the show col headers flag
        /// </summary>
        public bool ShowColHeaders
        {
            get
            {
                return original_style_data.ShowColHeaders;
            }
            set
            {
                if (value != ShowColHeaders)
                {
                    original_style_data.ShowColHeaders = value;
                    RaisePropertyChanged("ShowColHeaders");
                    ApplyChanges(true);
                }
            }
        }

        /// <summary>
        /// Gets / sets the banded rows flag
        /// </summary>
        public bool BandedRows
        {
            get
            {
                return original_style_data.BandedRows;
            }
            set
            {
                if (value != BandedRows)
                {
                    original_style_data.BandedRows = value;
                    RaisePropertyChanged("BandedRows");
                    ApplyChanges(true);
                }
            }
        }

        /// <summary>
        /// Gets / sets the banded cols flag
        /// </summary>
        public bool BandedCols
        {
            get
            {
                return original_style_data.BandedCols;
            }
            set
            {
                if (value != BandedCols)
                {
                    original_style_data.BandedCols = value;
                    RaisePropertyChanged("BandedCols");
                    ApplyChanges(true);
                }
            }
        }
        #region INotifyPropertyChanged Members

        /// <summary>
        /// Public event triggered when a property changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        /// <summary>
        /// Raises a property changed event.
        /// </summary>
        /// <param name="name">The name of the property that was modified</param>
        protected void RaisePropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Updates the view model properties to mark the currently selected 
        /// definition.
        /// </summary>
        internal void UpdateFromModel(PivotStyleUIData data,
            PivotGrandTotalsUIData pivotGrandTotalsUIData,
            PivotSubtotalsUIData pivotSubtotalsUIData)
        {
            // Missing data falls back to defaults, so the getters never dereference null.
            if (data != null)
            {
                original_style_data = data;
            }
            else
            {
                original_style_data = new PivotStyleUIData();
            }

            if (pivotGrandTotalsUIData != null)
            {
                original_grand_totals_data = pivotGrandTotalsUIData;
            }
            else
            {
                original_grand_totals_data = new PivotGrandTotalsUIData();
            }

            if (pivotSubtotalsUIData != null)
            {
                original_sub_totals_data = pivotSubtotalsUIData;
            }
            else
            {
                original_sub_totals_data = new PivotSubtotalsUIData();
            }

            // Assigns the field rather than SelectedStyle, so loading from the model does not send
            // the style back to the library. If no item's InternalName matches StyleName, the
            // selection stays null.
            selected_style = null;

            foreach (PivotTableStyleItemDescription sd in TableStyles)
            {
                if (sd.InternalName == original_style_data.StyleName)
                {
                    selected_style = sd;
                    break;
                }
            }

            // Every bound flag is raised again because any of the three data objects may have been
            // replaced.
            RaisePropertyChanged("SelectedStyle");
            RaisePropertyChanged("BandedCols");
            RaisePropertyChanged("BandedRows");
            RaisePropertyChanged("ShowColHeaders");
            RaisePropertyChanged("ShowRowHeaders");
            RaisePropertyChanged("HasGrandTotalsAll");
            RaisePropertyChanged("HasGrandTotalsNone");
            RaisePropertyChanged("HasGrandTotalsRows");
            RaisePropertyChanged("HasGrandTotalsColumns");
            RaisePropertyChanged("HasSubtotalsBottom");
            RaisePropertyChanged("HasSubtotalsTop");
            RaisePropertyChanged("HasSubtotalsNone");
            // The previews refresh only if the new data differs from the last snapshot given to
            // the items.
            UpdatePreview();
        }

        /// <summary>
        /// Forwards changed to the library
        /// </summary>
        private void ApplyChanges(bool update_preview)
        {
            // Only the style data is sent here. Grand totals and subtotals use their own library
            // calls in the commands.
            ExcelLib.SetSelectedPivotStyleData(original_style_data);

            if (update_preview)
                UpdatePreview();
        }

        /// <summary>
        /// Updates the preview of each style item if data has changed
        /// </summary>
        private void UpdatePreview()
        {
            // The snapshots are clones because the setters edit the current objects in place.
            // Holding the same references would make every comparison equal, and the previews
            // would never refresh.
            if (!last_preview_style_data.Equals(original_style_data) 
                || !last_preview_grand_totals_data.Equals(original_grand_totals_data)
                || !last_preview_sub_totals_data.Equals(original_sub_totals_data))
            {
                last_preview_style_data = original_style_data.Clone();
                last_preview_grand_totals_data = original_grand_totals_data.Clone();
                last_preview_sub_totals_data = original_sub_totals_data.Clone();
                // Items receive the live objects, not the clones. Their deferred render reads
                // whatever those objects hold at the moment it runs.
                foreach (PivotTableStyleItemDescription sd in TableStyles)
                {
                    sd.UpdateData(original_style_data, original_grand_totals_data, original_sub_totals_data);
                }
            }
        }

        /// <summary>
        /// Hides any subtotal
        /// </summary>
        private void DoHideSubtotals()
        {
            // Skips the library call when subtotals are already hidden. OnTop is kept, but showing
            // subtotals again always sets it from the command parameter.
            if (original_sub_totals_data.Show)
            {
                original_sub_totals_data.Show = false;

                ExcelLib.SetSelectedPivotSubtotalData(original_sub_totals_data, ViewModelsFactory.DocumentViewModel);

                UpdatePreview();

                RaisePropertyChanged("HasSubtotalsBottom");
                RaisePropertyChanged("HasSubtotalsTop");
                RaisePropertyChanged("HasSubtotalsNone");
            }
        }

        /// <summary>
        /// Shows subtotals on top or at bottom
        /// </summary>
        /// <param name="arg">A boolean parameter encoded as string, to indicate if subtotals go on top (if true) or on bottom</param>
        private void DoSetSubtotals(object arg)
        {
            // bool.Parse accepts only "True" or "False", in any case and with surrounding
            // whitespace. Any other text throws FormatException, and a null argument throws at
            // ToString. For example, "true" puts subtotals on top.
            var param = bool.Parse(arg.ToString());
            // Runs when the placement changes or subtotals were hidden; choosing the current
            // placement again does nothing.
            if (original_sub_totals_data.OnTop != param || !original_sub_totals_data.Show)
            {
                original_sub_totals_data.OnTop = param;
                original_sub_totals_data.Show = true;

                ExcelLib.SetSelectedPivotSubtotalData(original_sub_totals_data, ViewModelsFactory.DocumentViewModel);

                UpdatePreview();

                RaisePropertyChanged("HasSubtotalsBottom");
                RaisePropertyChanged("HasSubtotalsTop");
                RaisePropertyChanged("HasSubtotalsNone");
            }
        }

        /// <summary>
        /// Hides any grand total
        /// </summary>
        /// <param name="arg">Unused parameter</param>
        private void DoHideGrandTotals(object arg)
        {
            // This test is !HasGrandTotalsNone written out. Each grand total command acts only
            // when the state differs from its target, so repeated clicks send nothing to the
            // library.
            if (original_grand_totals_data.OnCols || original_grand_totals_data.OnRows)
            {
                original_grand_totals_data.OnRows = false;
                original_grand_totals_data.OnCols = false;

                ExcelLib.SetSelectedPivotGrandTotalData(original_grand_totals_data, ViewModelsFactory.DocumentViewModel);

                // Grand totals are passed to the item previews, so the gallery is refreshed after
                // every change.
                UpdatePreview();
                RaisePropertyChanged("HasGrandTotalsAll");
                RaisePropertyChanged("HasGrandTotalsNone");
                RaisePropertyChanged("HasGrandTotalsRows");
                RaisePropertyChanged("HasGrandTotalsColumns");
            }
        }

        /// <summary>
        /// Shows all grand totals
        /// </summary>
        /// <param name="arg">Unused parameter</param>
        private void DoSetAllGrandTotals(object arg)
        {
            // This test is !HasGrandTotalsAll written out.
            if (!original_grand_totals_data.OnCols || !original_grand_totals_data.OnRows)
            {
                original_grand_totals_data.OnRows = true;
                original_grand_totals_data.OnCols = true;

                ExcelLib.SetSelectedPivotGrandTotalData(original_grand_totals_data, ViewModelsFactory.DocumentViewModel);

                UpdatePreview();
                RaisePropertyChanged("HasGrandTotalsAll");
                RaisePropertyChanged("HasGrandTotalsNone");
                RaisePropertyChanged("HasGrandTotalsRows");
                RaisePropertyChanged("HasGrandTotalsColumns");
            }
        }

        /// <summary>
        /// Shows grand totals for rows
        /// </summary>
        /// <param name="arg">Unused parameter</param>
        private void DoSetGrandTotalsByRows(object arg)
        {
            // This test is !HasGrandTotalsRows written out.
            if (original_grand_totals_data.OnCols || !original_grand_totals_data.OnRows)
            {
                original_grand_totals_data.OnRows = true;
                original_grand_totals_data.OnCols = false;

                ExcelLib.SetSelectedPivotGrandTotalData(original_grand_totals_data, ViewModelsFactory.DocumentViewModel);

                UpdatePreview();
                RaisePropertyChanged("HasGrandTotalsAll");
                RaisePropertyChanged("HasGrandTotalsNone");
                RaisePropertyChanged("HasGrandTotalsRows");
                RaisePropertyChanged("HasGrandTotalsColumns");
            }
        }

        /// <summary>
        /// Shows grand totals for columns
        /// </summary>
        /// <param name="arg">Unused parameter</param>
        private void DoSetGrandTotalsByCols(object arg)
        {
            // This test is !HasGrandTotalsColumns written out.
            if (!original_grand_totals_data.OnCols || original_grand_totals_data.OnRows)
            {
                original_grand_totals_data.OnRows = false;
                original_grand_totals_data.OnCols = true;

                ExcelLib.SetSelectedPivotGrandTotalData(original_grand_totals_data, ViewModelsFactory.DocumentViewModel);

                UpdatePreview();
                RaisePropertyChanged("HasGrandTotalsAll");
                RaisePropertyChanged("HasGrandTotalsNone");
                RaisePropertyChanged("HasGrandTotalsRows");
                RaisePropertyChanged("HasGrandTotalsColumns");
            }
        }
    }
}
