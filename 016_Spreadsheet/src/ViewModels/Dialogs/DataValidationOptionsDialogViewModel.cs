using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using ExcelLibInterop;
using MiraLor;
using OfficeSuite.Localization.Resources;
using QuareFen.Localization.Resources;
using Spreadsheet.ViewModels.Dialogs.DataValidations;

namespace Spreadsheet.ViewModels.Dialogs
{
    /// <summary>
    /// The editor of one data validation rule (in the data validations side bar): it edits a copy of the rule
    /// (ModifiedData); applying checks the rule's bounds for its type, asks the engine whether it can set it, and sets
    /// it on the rule's ranges. A list rule's values are edited one by one, with their colours (ValuesList), unless the
    /// editor was opened for a list taken from the sheet, whose source is edited as its text.
    /// </summary>
    public class DataValidationOptionsDialogViewModel : INotifyPropertyChanged
    {
        private readonly DataValidationUIOptions original;

        public DataValidationOptionsDialogViewModel(DataValidationUIOptions data, bool editValuesAsList)
        {
            original = data;
            ModifiedData = data.Clone();
            EditValuesAsList = editValuesAsList;
            ValuesList = new ObservableCollection<DVValueListItem>(ListEntries(ModifiedData).Select(ToValueListItem));
        }

        /// <summary>Whether the list's values are edited one by one (ValuesList) rather than as the source's text.</summary>
        public bool EditValuesAsList { get; }

        /// <summary>A literal list rule's entries (split from Value1 on the culture's list separator), with their colours.</summary>
        public ObservableCollection<DVValueListItem> ValuesList { get; }

        private DVValueListItem _selectedValue;

        public DVValueListItem SelectedValue
        {
            get => _selectedValue;
            set
            {
                if (value != _selectedValue)
                {
                    _selectedValue = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedValue)));
                }
            }
        }

        /// <summary>A new empty entry after the selected one (or at the end), which becomes the selected one.</summary>
        public ICommand AddNewValueCommand => new DelegateCommand(o =>
        {
            var item = new DVValueListItem(string.Empty);
            int index = SelectedValue == null ? ValuesList.Count : ValuesList.IndexOf(SelectedValue) + 1;
            ValuesList.Insert(index, item);
            SelectedValue = item;
        });

        /// <summary>True once, where the editor was opened to pick the list's source on the sheet as it shows.</summary>
        internal bool ConsumeBrowseListSourceOnLoad()
        {
            bool browse = ShouldBrowseListSourceOnLoad;
            ShouldBrowseListSourceOnLoad = false;
            return browse;
        }

        private static string[] ListEntries(DataValidationUIOptions data)
        {
            if (data.ValidationType != DVType.List || string.IsNullOrEmpty(data.Value1) || data.Value1[0] == '=')
                return new string[0];
            return data.Value1.Split(new[] { CultureInfo.CurrentCulture.TextInfo.ListSeparator }, StringSplitOptions.None)
                .Where(entry => !string.IsNullOrWhiteSpace(entry)).ToArray();
        }

        private DVValueListItem ToValueListItem(string entry)
        {
            var item = new DVValueListItem(entry);
            ColoredListValue colored = ModifiedData.ColoredListValues?.FirstOrDefault(c => c.Value == entry);
            if (colored?.HasBackground == true)
                item.Background = new SolidColorBrush(ColorConverterHelper.ColorFromInt(colored.Background));
            if (colored?.HasForeground == true)
                item.Foreground = new SolidColorBrush(ColorConverterHelper.ColorFromInt(colored.Foreground));
            return item;
        }

        /// <summary>A list rule edited value by value takes its entries back: Value1 joins them, ColoredListValues keeps their colours.</summary>
        private void StoreValuesList()
        {
            if (!EditValuesAsList || ModifiedData.ValidationType != DVType.List || (ModifiedData.Value1?.StartsWith("=") ?? false))
                return;
            var entries = ValuesList.Where(v => !string.IsNullOrWhiteSpace(v.Value)).ToList();
            ModifiedData.Value1 = string.Join(CultureInfo.CurrentCulture.TextInfo.ListSeparator, entries.Select(v => v.Value));
            ModifiedData.ColoredListValues = entries.Select(v => new ColoredListValue
            {
                Value = v.Value,
                Background = (uint)ColorConverterHelper.ColorToInt(v.Background.Color),
                HasBackground = v.HasCustomBackground,
                Foreground = (uint)ColorConverterHelper.ColorToInt(v.Foreground.Color),
                HasForeground = v.HasCustomForeground,
            }).ToList();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The rule as edited; the original is left as it was until the change is applied.</summary>
        public DataValidationUIOptions ModifiedData { get; }

        public bool IsSideBar { get; set; }

        public bool IsNewRule { get; set; }

        public bool ShouldBrowseListSourceOnLoad { get; set; }

        /// <summary>
        /// Checks the edited rule and sets it on its ranges; false, with the reason shown, where a bound is wrong for the
        /// rule's type or the engine cannot set it.
        /// </summary>
        internal bool DoApplyChange()
        {
            StoreValuesList();
            try
            {
                Validate();
            }
            catch (Exception e)
            {
                GaldeTix.Show(e.Message, InternationalStrings.Sheets, GaldeTixButton.OK);
                return false;
            }

            return ExcelLib.SetDataValidation(ModifiedData, false);
        }

        /// <summary>Removes the edited rule from its ranges.</summary>
        internal bool DoRemoveEditedRule()
        {
            return ExcelLib.RemoveDataValidation(original);
        }

        private void Validate()
        {
            DataValidationValidationBase validation = ValidationFor(ModifiedData.ValidationType);
            if (validation == null)
            {
                return;
            }

            validation.opt = ModifiedData;
            if (ModifiedData.ValidationType != DVType.List && ModifiedData.ValidationType != DVType.Custom &&
                (ModifiedData.Operator == OperatorType.BetweenXandY || ModifiedData.Operator == OperatorType.NotBetweenXandY))
            {
                validation.checkTwoValues(ModifiedData.Value1, ModifiedData.Value2, OfficeStrings.pivotMin, OfficeStrings.pivotMax);
            }
            else
            {
                validation.checkValue(ModifiedData.Value1, RuleName(ModifiedData.ValidationType));
            }

            validation.check_engine_validity();
        }

        private static DataValidationValidationBase ValidationFor(DVType type)
        {
            switch (type)
            {
                case DVType.Whole:
                    return new DataValidationValidationInt(RuleName(type));
                case DVType.TextLength:
                    return new DataValidationValidationInt(RuleName(type));
                case DVType.Decimal:
                    return new DataValidationValidationDouble();
                case DVType.Date:
                    return new DataValidationValidationDate(true);
                case DVType.Time:
                    return new DataValidationValidationDate(false);
                case DVType.List:
                    return new DataValidationValidationList();
                case DVType.Custom:
                    return new DataValidationValidationFormula();
                default:
                    return null;
            }
        }

        private static string RuleName(DVType type)
        {
            switch (type)
            {
                case DVType.Whole:
                    return OfficeStrings.DV_Whole;
                case DVType.Decimal:
                    return OfficeStrings.DV_Decimal;
                case DVType.Date:
                    return OfficeStrings.DV_Date;
                case DVType.Time:
                    return OfficeStrings.DV_Time;
                case DVType.TextLength:
                    return OfficeStrings.DV_TextLength;
                case DVType.Custom:
                    return OfficeStrings.DV_Custom;
                default:
                    return OfficeStrings.DV_CreateDropdownList;
            }
        }
    }
}
