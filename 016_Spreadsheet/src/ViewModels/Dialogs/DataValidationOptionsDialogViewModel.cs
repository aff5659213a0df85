using System;
using System.ComponentModel;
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
    /// it on the rule's ranges. Editing a list rule's values one by one, with their colours, comes with the list's entries
    /// (DVValueListItem, left out); here a list rule's source is edited as its text.
    /// </summary>
    public class DataValidationOptionsDialogViewModel : INotifyPropertyChanged
    {
        private readonly DataValidationUIOptions original;

        public DataValidationOptionsDialogViewModel(DataValidationUIOptions data, bool editValuesAsList)
        {
            original = data;
            ModifiedData = data.Clone();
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
