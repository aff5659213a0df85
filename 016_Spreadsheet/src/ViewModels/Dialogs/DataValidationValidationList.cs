/*
 * Checks list-type data validation input for a dialog. checkValue acts only when the shared
 * options' type is List: it asks ExcelLib whether those options can be applied, throws an
 * exception with a localized message for each failing verdict, and otherwise returns null.
 * checkTwoValues first requires both strings to be non-empty, then runs checkValue on each in
 * turn.
 */
using System;
using ExcelLibInterop;
using OfficeSuite.Localization.Resources;

namespace Spreadsheet.ViewModels.Dialogs
{
    class DataValidationValidationList : DataValidationValidationBase
    {
        internal DataValidationUIOptions opt { get; set; }

        internal override void checkTwoValues(string val1, string val2, string val1name, string val2name)
        {
            if (string.IsNullOrEmpty(val1) || string.IsNullOrEmpty(val2))
            {
                throw new Exception(string.Format(OfficeStrings.dvvError2Values, val1name, val2name));
            }
            try
            {
                _ = checkValue(val1, val1name);
                _ = checkValue(val2, val2name);
            }
            catch
            {
                // A failure from either check is rethrown as the empty-value message naming
                // val1name, whichever value failed.
                throw new Exception(string.Format(OfficeStrings.dvvErrorEmptyValue, val1name));
            }
        }

        internal override object checkValue(string value, string valuename)
        {
            // opt must be assigned before this call; any non-list type passes without further
            // checks.
            if (opt.ValidationType != DVType.List)
            {
                return null;
            }
            switch (ExcelLib.CanSetDataValidation(opt))
            {
                case DataValidationValidity.PASS:
                    return null;
                case DataValidationValidity.NO_SRC_OR_LIST:
                    // The value argument is consulted only for this verdict; when it passes,
                    // control falls through to return null.
                    throw_if_null_or_empty(value, string.Format(OfficeStrings.dvvErrorEmptyValue, valuename));
                    break;
                case DataValidationValidity.FAIL_MUST_ENTER_SRC:
                    throw new Exception(OfficeStrings.dvvErrorMustEnterSource);
                case DataValidationValidity.FAIL_LIST_WARNING:
                    throw new Exception(OfficeStrings.dvvErrorListWarning);
                case DataValidationValidity.FAIL_NO_NAMED_RANGE:
                    throw new Exception(OfficeStrings.dvvErrorNoNamedRange);
                case DataValidationValidity.ERROR_FORMULA:
                    throw new Exception(OfficeStrings.ErrFormula_NotAFormulaString);
                default:
                    throw new Exception(OfficeStrings.InfoMsg_DataValidationIsInvalid);
            }
            return null;
        }
    }
}
