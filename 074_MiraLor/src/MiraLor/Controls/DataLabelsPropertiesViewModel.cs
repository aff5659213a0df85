/*
 * Backs a chart data-label panel: it reads and writes the labels' position, separator and shown
 * parts through the editor returned by _model.chartEditor(), and wraps each write in
 * _model.changeChart after logging an analytics action. The allowed positions and parts are copied
 * into sets once in the constructor, so the Is...Allowed flags reflect the editor as it was at
 * construction. The separator picker keeps its own selected item. UpdateSeparator syncs it from
 * the editor at construction, and each part toggle writes it back to the editor before changing
 * its part. After a toggle, if no part is shown any more, the element selection is cleared through
 * the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Threading;
using DocumentLibrary;
using OfficeSuite.Localization.Resources;

namespace MiraLor.Controls
{
    public class DataLabelsPropertiesViewModel : ViewModelBase
    {
        /// <summary>
        /// Parent view model; it supplies the chart editor that every getter reads and the
        /// changeChart wrapper that every write goes through.
        /// </summary>
        private readonly ChartPropertiesViewModel _model;
        private readonly ChartElementId _id;

        /// <summary>
        /// Preset separators offered in the picker. Text is what gets written to the chart, and
        /// DisplayText is the localized name. The space preset holds a single space. UpdateSeparator
        /// may append one extra entry for a separator not in this list.
        /// </summary>
        private readonly ObservableCollection<DataLabelSeparatorItem> _separators =
            new()
            {
                new DataLabelSeparatorItem(OfficeStrings.ChartDLabelSeparatorComma, ", "),
                new DataLabelSeparatorItem(OfficeStrings.ChartDLabelSeparatorSemicolon, "; "),
                new DataLabelSeparatorItem(OfficeStrings.ChartDLabelSeparatorPeriod, ". "),
                new DataLabelSeparatorItem(OfficeStrings.ChartDLabelSeparatorNewLine, "\n"),
                new DataLabelSeparatorItem(OfficeStrings.ChartDLabelSeparatorSpace, " "),
            };

        /// <summary>
        /// Current picker item. UpdateSeparator always assigns it, so it is non-null once the
        /// constructor has finished, and it always refers to an instance held in _separators.
        /// </summary>
        private DataLabelSeparatorItem _dataLabelSelectedSeparator;
        /// <summary>
        /// True when the editor reported a null or empty separator and UpdateSeparator substituted
        /// the culture's list separator plus a space.
        /// </summary>
        private bool _setDataLabelSeparator;

        /// <summary>
        /// Filled once in the constructor; the ! accesses below rely on that, and later changes in
        /// the editor are not reflected.
        /// </summary>
        private HashSet<DataLabelPosition>? _allowedDataLabelsPositions;
        private HashSet<DataLabelParts>? _allowedeDataLabelParts;

        /// <summary>
        /// Requires chartEditor() to be non-null here, because its methods are called directly.
        /// Duplicate values from the editor collapse into one set entry.
        /// </summary>
        public DataLabelsPropertiesViewModel(ChartPropertiesViewModel model, ChartElementId id)
        {
            _model = model;
            _id = id;
            var tmpDataLabelPositions = new HashSet<DataLabelPosition>();
            foreach (var value in _model.chartEditor()!.getAllowedDataLabelPositions())
            {
                tmpDataLabelPositions.Add(value);
            }

            _allowedDataLabelsPositions = tmpDataLabelPositions;

            var tmpdataLabelParts = new HashSet<DataLabelParts>();
            foreach (var value in _model.chartEditor()!.getAllowedDataLabelParts())
            {
                tmpdataLabelParts.Add(value);
            }

            _allowedeDataLabelParts = tmpdataLabelParts;
            // Runs last so that DataLabelSelectedSeparator already holds an item from _separators
            // before any binding reads it.
            UpdateSeparator();
        }

        public bool IsDataLabelCenterPositionAllowed => IsDataLabelPositionAllowed(DataLabelPosition.ctr);

        public bool IsDataLabelLeftPositionAllowed => IsDataLabelPositionAllowed(DataLabelPosition.l);

        public bool IsDataLabelRightPositionAllowed => IsDataLabelPositionAllowed(DataLabelPosition.r);

        public bool IsDataLabelAbovePositionAllowed => IsDataLabelPositionAllowed(DataLabelPosition.t);

        public bool IsDataLabelBelowPositionAllowed => IsDataLabelPositionAllowed(DataLabelPosition.b);

        public bool IsDataLabelInsidePositionAllowed => IsDataLabelPositionAllowed(DataLabelPosition.inEnd);

        public bool IsDataLabelBasePositionAllowed => IsDataLabelPositionAllowed(DataLabelPosition.inBase);

        public bool IsDataLabelOutEndPositionAllowed => IsDataLabelPositionAllowed(DataLabelPosition.outEnd);

        public bool IsDataLabelBestPositionAllowed => IsDataLabelPositionAllowed(DataLabelPosition.bestFit);

        public bool IsDataLabelShowPositionAllowed => IsDataLabelPositionAllowed(DataLabelPosition.notSet);

        public bool IsDataLabelSeriesAllowed => _allowedeDataLabelParts!.Contains(DataLabelParts.seriesName);

        public bool IsDataLabelCategoryAllowed => _allowedeDataLabelParts!.Contains(DataLabelParts.categoryName);

        public bool IsDataLabelValueAllowed => _allowedeDataLabelParts!.Contains(DataLabelParts.value);

        public bool IsDataLabelXAllowed => _allowedeDataLabelParts!.Contains(DataLabelParts.xValue);

        public bool IsDataLabelYAllowed => _allowedeDataLabelParts!.Contains(DataLabelParts.yValue);

        public bool IsDataLabelBubbleAllowed => _allowedeDataLabelParts!.Contains(DataLabelParts.bubbleSize);

        public bool IsDataLabelPercentAllowed => _allowedeDataLabelParts!.Contains(DataLabelParts.percentage);

        public ObservableCollection<DataLabelSeparatorItem> Separators => _separators;

        /// <summary>
        /// The getter always asks the editor. The setter skips logging and the chart change when
        /// the new value equals the current position.
        /// </summary>
        public DataLabelPosition DataLabelPos
        {
            get { return _model.chartEditor()!.getDataLabelPosition(); }
            set
            {
                if (value != DataLabelPos)
                {
                    ChartAnalytics.LogAction("EditDataLabels", _model.chartEditor()!.getChartType());
                    _model.changeChart(delegate { _model.chartEditor()?.setDataLabelPosition(value); }, true);
                    RaisePropertyChanged("DataLabelPos");
                }
            }
        }

        /// <summary>
        /// Equality is by reference, so choosing a different item counts as a change even if its
        /// Text is the same.
        /// </summary>
        public DataLabelSeparatorItem DataLabelSelectedSeparator
        {
            get { return _dataLabelSelectedSeparator; }
            set
            {
                if (!ReferenceEquals(value,DataLabelSelectedSeparator))
                {
                    ChartAnalytics.LogAction("EditDataLabels", _model.chartEditor()!.getChartType());
                    // The field is assigned before changeChart because the delegate reads the
                    // field, not value, and so writes the Text of whatever item is selected when
                    // it runs.
                    _dataLabelSelectedSeparator = value;
                    _model.changeChart(delegate { _model.chartEditor()?.setDataLabelSeparator(_dataLabelSelectedSeparator.Text); }, true);
                    RaisePropertyChanged("DataLabelSelectedSeparator");
                }
            }
        }

        public bool HasDataLabelSeries
        {
            get { return _model.chartEditor()?.getDataLabelsShowSeriesName() ?? false; }
            set
            {
                if (value != HasDataLabelSeries)
                {
                    ChartAnalytics.LogAction("EditDataLabels", _model.chartEditor()!.getChartType());
                    // Writes the picker's separator into the editor together with the flag. This
                    // can be the culture default that UpdateSeparator substituted when the editor
                    // had none.
                    _model.changeChart(delegate
                    {
                        _model.chartEditor()?.setDataLabelSeparator(_dataLabelSelectedSeparator.Text);
                        _model.chartEditor()?.setDataLabelsShowSeriesName(value);
                    }, true);
                    RaisePropertyChanged("HasDataLabelSeries");
                    // Runs after the notification, so the getters it reads already reflect the new
                    // flag.
                    UpdateSelection();
                }
            }
        }

        public bool HasDataLabelCat
        {
            get { return _model.chartEditor()?.getDataLabelsShowCategoryName() ?? false; }
            set
            {
                if (value != HasDataLabelCat)
                {
                    ChartAnalytics.LogAction("EditDataLabels", _model.chartEditor()!.getChartType());
                    _model.changeChart(delegate
                    {
                        _model.chartEditor()?.setDataLabelSeparator(_dataLabelSelectedSeparator.Text);
                        _model.chartEditor()?.setDataLabelsShowCategoryName(value);
                    }, true);
                    RaisePropertyChanged("HasDataLabelCat");
                    UpdateSelection();
                }
            }
        }

        public bool HasDataLabelValue
        {
            get { return _model.chartEditor()?.getDataLabelsShowValue() ?? false; }
            set
            {
                if (value != HasDataLabelValue)
                {
                    ChartAnalytics.LogAction("EditDataLabels", _model.chartEditor()!.getChartType());
                    _model.changeChart(delegate
                    {
                        _model.chartEditor()?.setDataLabelSeparator(_dataLabelSelectedSeparator.Text);
                        _model.chartEditor()?.setDataLabelsShowValue(value);
                    }, true);
                    RaisePropertyChanged("HasDataLabelValue");
                    UpdateSelection();
                }
            }
        }

        public bool HasDataLabelBubbleSize
        {
            get { return _model.chartEditor()?.getDataLabelsShowBubbleSize() ?? false; }
            set
            {
                if (value != HasDataLabelBubbleSize)
                {
                    ChartAnalytics.LogAction("EditDataLabels", _model.chartEditor()!.getChartType());
                    _model.changeChart(delegate
                    {
                        _model.chartEditor()?.setDataLabelSeparator(_dataLabelSelectedSeparator.Text);
                        _model.chartEditor()?.setDataLabelsShowBubbleSize(value);
                    }, true);
                    RaisePropertyChanged("HasDataLabelBubbleSize");
                    UpdateSelection();
                }
            }
        }

        public bool HasDataLabelPercent
        {
            get { return _model.chartEditor()?.getDataLabelsShowPercent() ?? false; }
            set
            {
                if (value != HasDataLabelPercent)
                {
                    ChartAnalytics.LogAction("EditDataLabels", _model.chartEditor()!.getChartType());
                    _model.changeChart(delegate
                    {
                        _model.chartEditor()?.setDataLabelSeparator(_dataLabelSelectedSeparator.Text);
                        _model.chartEditor()?.setDataLabelsShowPercent(value);
                    }, true);
                    RaisePropertyChanged("HasDataLabelPercent");
                    UpdateSelection();
                }
            }
        }

        /// <summary>
        /// Reads all five part getters; a getter with no editor reads false. Example: switching off
        /// Value when it was the only part shown leaves all five false, so a call to
        /// ClearElementSelection is queued with BeginInvoke. That call runs after the current
        /// setter returns, not inside it.
        /// </summary>
        private void UpdateSelection()
        {
            if (!HasDataLabelPercent && !HasDataLabelBubbleSize && !HasDataLabelValue && !HasDataLabelCat && !HasDataLabelSeries)
            {
                EldaNix.Current.Dispatcher.BeginInvoke(new Action(delegate
                {
                    _model.ClearElementSelection();
                }));
            }
        }

        /// <summary>
        /// Example: the editor returns null and the culture's ListSeparator is ";". The substitute
        /// is "; ", which matches the semicolon preset by Text. For a separator such as "-" that
        /// matches no preset, a new item is appended whose DisplayText and Text are both "-". A
        /// later call finds that item by Text instead of adding another.
        /// </summary>
        private void UpdateSeparator()
        {
            var separator = _model.chartEditor()?.getDataLabelSeparator();
            _setDataLabelSeparator = string.IsNullOrEmpty(separator);
            if (_setDataLabelSeparator)
            {
                separator = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator + " ";
            }
            var selectedItem = DataLabelSeparatorToItem(separator);
            if (selectedItem == null)
            {
                selectedItem = new DataLabelSeparatorItem(separator, separator);
                _separators.Add(selectedItem);
            }

            // After this step the field always equals selectedItem, which is never null at this
            // point.
            if (!ReferenceEquals(_dataLabelSelectedSeparator,selectedItem))
            {
                _dataLabelSelectedSeparator = selectedItem;
            }

            // Raised unconditionally, so bindings refresh even when the same item stays selected.
            RaisePropertyChanged("DataLabelSelectedSeparator");
        }

        /// <summary>
        /// Matches on Text first and then on DisplayText, so a string equal to a localized preset
        /// name also selects that preset. Returns null only when neither matches.
        /// </summary>
        private DataLabelSeparatorItem? DataLabelSeparatorToItem(string text)
        {
            var resultItem = _separators.FirstOrDefault((obj) => obj.Text == text);
            if (resultItem == null)
            {
                resultItem = _separators.FirstOrDefault((obj) => obj.DisplayText == text);
            }

            return resultItem;
        }

        /// <summary>
        /// Uses the set taken in the constructor; notSet is looked up like any other position.
        /// </summary>
        private bool IsDataLabelPositionAllowed(DataLabelPosition pos)
        {
            return _allowedDataLabelsPositions!.Contains(pos);
        }
    }
}
