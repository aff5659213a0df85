/*
 * Turns a set of fill colors and an optional existing sort criterion into fixed slot properties
 * for a dialog that shows up to five color choices. The constructor wraps each fill in a
 * ColorListEntry and keeps the source order. Each numbered slot reads the entry at its zero-based
 * index. When fewer colors exist, a slot falls back to a transparent brush, null or false. Checked
 * states come from asking each entry whether the existing criteria picked it.
 */
using ExcelLibInterop;
using Spreadsheet.ViewModels.Sort;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace Spreadsheet.ViewModels.Dialogs
{
    public class SortColorsViewModel
    {
        public SortColorsViewModel(ColorsForSort colors, SortCriteria existingCriteria, string automationIdPrefix = null)
        {
            // A null Fills collection yields an empty list, so every slot reports no color instead
            // of throwing.
            _entries = colors.Fills?.Select(fill => new ColorListEntry(fill)).ToList() ?? new List<ColorListEntry>();
            _hasNoColor = colors.HasNoColor;
            _existingCriteria = existingCriteria;
            _automationIdPrefix = automationIdPrefix;
        }

        internal List<ColorListEntry> Entries => _entries;

        internal SortCriteria ExistingCriteria => _existingCriteria;

        private Brush SwatchAt(int index) => index < _entries.Count ? _entries[index].Brush : Brushes.Transparent;

        private ColorListEntry EntryAt(int index) => index < _entries.Count ? _entries[index] : null;

        /// <summary>
        /// The short-circuit runs the index check before the list access: with three entries,
        /// IsCheckedAt(3) returns false without calling IsPickedBy.
        /// </summary>
        private bool IsCheckedAt(int index) => index < _entries.Count && _entries[index].IsPickedBy(_existingCriteria);

        public Brush Color1 => SwatchAt(0);

        public ColorListEntry Entry1 => EntryAt(0);

        public string Color1AutomationId => GetColorAutomationId(0);

        public bool HasColor1 => _entries.Count > 0;

        public bool IsColor1Checked => IsCheckedAt(0);

        public Brush Color2 => SwatchAt(1);

        public ColorListEntry Entry2 => EntryAt(1);

        public string Color2AutomationId => GetColorAutomationId(1);

        public bool HasColor2 => _entries.Count > 1;

        public bool IsColor2Checked => IsCheckedAt(1);

        public Brush Color3 => SwatchAt(2);

        public ColorListEntry Entry3 => EntryAt(2);

        public string Color3AutomationId => GetColorAutomationId(2);

        public bool HasColor3 => _entries.Count > 2;

        public bool IsColor3Checked => IsCheckedAt(2);

        public Brush Color4 => SwatchAt(3);

        public ColorListEntry Entry4 => EntryAt(3);

        public string Color4AutomationId => GetColorAutomationId(3);

        public bool HasColor4 => _entries.Count > 3;

        public bool IsColor4Checked => IsCheckedAt(3);

        public Brush Color5 => SwatchAt(4);

        public ColorListEntry Entry5 => EntryAt(4);

        public string Color5AutomationId => GetColorAutomationId(4);

        public bool HasColor5 => _entries.Count > 4;

        public bool IsColor5Checked => IsCheckedAt(4);

        /// <summary>
        /// True only when there are more colors than the five exposed slots; those extra entries
        /// are reachable only through Entries.
        /// </summary>
        public bool HasMoreThan5Colors => _entries.Count > 5;

        public bool HasAnyColor => _entries.Count > 0;

        /// <summary>
        /// The no-fill option shows only when at least one colored fill also exists, even if
        /// HasNoColor is set.
        /// </summary>
        public bool HasNoFillColor => HasAnyColor && _hasNoColor;

        /// <summary>
        /// Null criteria count as unchecked.
        /// </summary>
        public bool IsNoFillColorChecked => _existingCriteria?.IsNoColor ?? false;

        private List<ColorListEntry> _entries;

        private bool _hasNoColor;

        private SortCriteria _existingCriteria;

        private readonly string _automationIdPrefix;

        /// <summary>
        /// Ids are 1-based: a prefix "Sort" with index 0 gives "SortMenuItem1". Null comes back
        /// when the prefix is null or empty or the slot has no entry.
        /// </summary>
        private string GetColorAutomationId(int index)
        {
            if (string.IsNullOrEmpty(_automationIdPrefix) || _entries.Count <= index)
                return null;

            return $"{_automationIdPrefix}MenuItem{index + 1}";
        }
    }
}
