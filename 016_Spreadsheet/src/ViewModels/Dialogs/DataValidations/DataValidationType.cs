/*
 * Describes the entries that a data validation dialog offers in its operator and rule lists, and
 * validates the values the user types for a rule. The operator and rule item classes carry display
 * text, flags for which value boxes apply, label and cue texts, and UI automation ids built from
 * enum names. The validator classes share a base that holds the dialog options in opt. Each
 * subclass parses one or two entered strings for its kind of rule (date or time, decimal, whole
 * number, formula or list) and throws an Exception with a localized message when input is missing
 * or malformed. check_engine_validity then asks ExcelLib whether the whole option set can be
 * applied.
 */
using ExcelLibInterop;
using OfficeSuite.Localization.Resources;

namespace Spreadsheet.ViewModels.Dialogs.DataValidations
{
    /// <summary>
    /// One comparison operator entry, with its text and the value boxes it needs.
    /// </summary>
    public class DataValidationOperator
    {
        public OperatorType OperatorType { get; internal set; }

        public string AutomationId
        {
            get
            {
                // The automation id drops every "OT_" from the enum name and wraps the rest, so a
                // member named OT_X gives "OperatorXItem".
                return "Operator" + OperatorType.ToString().Replace("OT_","") + "Item";
            }
        }

        public string DisplayText { get; internal set; }

        /// <summary>
        /// IsUsingValue starts false, while the two range flags below start true unless an
        /// initializer sets them.
        /// </summary>
        public bool IsUsingValue { get; internal set; }
        public bool IsUsingValue1 { get; internal set; } = true;
        public bool IsUsingValue2 { get; internal set; } = true;
    }

    /// <summary>
    /// One entry of the rule list, with the labels, label words and cue texts shown for its single
    /// value or its two range values.
    /// </summary>
    public class DataValidationRuleItem
    {
        #region public properties
        public DVType DVType { get; internal set; }
        
        public string DisplayText { get; internal set; }

        public bool HasDataOptions { get; internal set; }
        public string Value1Label { get; internal set; }
        public string Value2Label { get; internal set; }
        public string ValueLabel { get; internal set; }
        public string Value1LabelWord { get; internal set; }
        public string Value2LabelWord { get; internal set; }
        public string ValueLabelWord { get; internal set; }
        public string Value1CueText { get; internal set; }
        public string Value2CueText { get; internal set; }
        public string ValueCueText { get; internal set; }
        public bool HasDropDown { get; internal set; }
        public bool IsValuesList { get; internal set; }
        #endregion

        public string AutomationId
        {
            get
            {
                // Rule items that are not value lists get an id built from the DVType name with
                // every "DV_" removed.
                if (IsValuesList == false)
                {
                    return "Allow" + DVType.ToString().Replace("DV_","") + "Item";
                }

                // Every value-list item shares this one id, whatever its DVType.
                return "AllowDropDownItem";
            }
        }

        /// <summary>
        /// Defaults give empty strings rather than null for every text, so bindings never see null,
        /// and mark the item as having data options but no drop-down.
        /// </summary>
        public DataValidationRuleItem()
        {
            HasDataOptions = true;
            Value1Label = string.Empty;
            Value2Label = string.Empty;
            ValueLabel = string.Empty;
            Value1LabelWord = string.Empty;
            Value2LabelWord = string.Empty;
            ValueLabelWord = string.Empty;
            Value1CueText = string.Empty;
            Value2CueText = string.Empty;
            ValueCueText = string.Empty;
            HasDropDown = false;
            IsValuesList = false;
        }
    }

    #region DataValidationValidation classes

    /// <summary>
    /// Base for the per-rule input checks; every failure is reported as a plain Exception whose
    /// message is shown text.
    /// </summary>
    internal abstract class DataValidationValidationBase
    {
        /// <summary>
        /// Must be assigned before check_engine_validity, because engine_options reads its values.
        /// </summary>
        internal DataValidationUIOptions opt { get; set; }

        /// <summary>
        /// The second argument is the exception message, not a field name.
        /// </summary>
        internal void throw_if_null_or_empty(string value, string v)
        {
            if (string.IsNullOrEmpty(value))
            {
                throw new System.Exception(v);
            }
        }

        internal static bool is_formula(string value)
        {
            // Only a leading '=' counts as a formula, so " =A1" with a space is not one.
            return ((string.IsNullOrEmpty(value) == false) && (value[0] == '='));
        }

        internal void check_engine_validity()
        {
            // Asks the engine about the options as adjusted by engine_options, not always opt
            // itself.
            switch (ExcelLib.CanSetDataValidation(engine_options()))
            {
                case DataValidationValidity.Valid:
                // A solve order result is accepted as if valid.
                case DataValidationValidity.Invalid_SolveOrder:
                    return;

                case DataValidationValidity.Invalid_MustEnterSource:
                    throw new System.Exception(OfficeStrings.dvvErrorMustEnterSource);

                case DataValidationValidity.Invalid_ListWarning:
                    throw new System.Exception(OfficeStrings.dvvErrorListWarning);

                case DataValidationValidity.Invalid_DangeorousValue:
                    throw new System.Exception(OfficeStrings.dvvErrorNoNamedRange);

                case DataValidationValidity.NotAFormulaString:
                    throw new System.Exception(OfficeStrings.ErrFormula_NotAFormulaString);
            }

            // Any result not handled above, including other enum values, ends here with the
            // generic message.
            throw new System.Exception(OfficeStrings.InfoMsg_DataValidationIsInvalid);
        }

        private DataValidationUIOptions engine_options()
        {
            // When only the second box is filled, a clone is sent with that value moved into
            // Value1 and Value2 cleared; for example "" and "10" reach the engine as "10" and
            // null. opt itself is not assigned here.
            if (string.IsNullOrEmpty(opt.Value1) && (string.IsNullOrEmpty(opt.Value2) == false))
            {
                DataValidationUIOptions f = opt.Clone();
                f.Value1 = opt.Value2;
                f.Value2 = null;
                return f;
            }

            return opt;
        }

        /// <summary>
        /// Checks a range pair, throwing when either is empty or unparseable or when the first is
        /// above the second.
        /// </summary>
        internal abstract void checkTwoValues(string val1, string val2, string val1name, string val2name);

        /// <summary>
        /// Checks one value and returns what it parsed, in a type that depends on the subclass.
        /// </summary>
        internal abstract object checkValue(string value, string valuename);
    }

    internal class DataValidationValidationDate : DataValidationValidationBase
    {
        /// <summary>
        /// Chooses DateValue when true and TimeValue when false, for both parsing and the error
        /// text.
        /// </summary>
        private bool _isdate;

        internal DataValidationValidationDate(bool isDate)
        {
            _isdate = isDate;
        }

        internal override void checkTwoValues(string val1, string val2, string val1name, string val2name)
        {
            if (string.IsNullOrEmpty(val1) || string.IsNullOrEmpty(val2))
            {
                throw new System.Exception(string.Format(OfficeStrings.dvvError2DateTime, val1name, val2name));
            }

            double date1 = (double)checkValue(val1, val1name);
            double date2 = (double)checkValue(val2, val2name);
            // Order is compared only when neither value is a formula, since formulas yield
            // placeholder numbers.
            if (!is_formula(val1) && !is_formula(val2))
            {
                // Equal values pass; for example 10 and 5 throw, with the second name passed first
                // in the message.
                if (date1 > date2) throw new System.Exception(string.Format(OfficeStrings.dvvErrorNotGreater, val2name, val1name));
            }
        }

        internal override object checkValue(string value, string valuename)
        {
            throw_if_null_or_empty(value, string.Format(OfficeStrings.dvvErrorEmptyValue, valuename));

            if (is_formula(value))
            {
                // Formulas are not evaluated here; 0.0 only keeps the double cast in
                // checkTwoValues working.
                return 0.0;
            }

            double result;
            if (_isdate)
                result = NumberFormat.DateValue(value);
            else
                result = NumberFormat.TimeValue(value);

            // NaN from the parser is treated as text that is not a date or time.
            if (double.IsNaN(result))
            {
                if (_isdate)
                {
                    throw new System.Exception(string.Format(OfficeStrings.dvvErrorInvalidDate, valuename));
                }
                else
                {
                    throw new System.Exception(string.Format(OfficeStrings.dvvErrorInvalidTime, valuename));
                }
            }
            
            return result;
        }
    }

    /// <summary>
    /// Decimal rule; the same order check applies as for dates.
    /// </summary>
    internal class DataValidationValidationDouble : DataValidationValidationBase
    {
        internal override void checkTwoValues(string val1, string val2, string val1name, string val2name)
        {
            if (string.IsNullOrEmpty(val1) || string.IsNullOrEmpty(val2))
            {
                throw new System.Exception(string.Format(OfficeStrings.dvvError2Values, val1name, val2name));
            }

            double date1 = (double)checkValue(val1, val1name);
            double date2 = (double)checkValue(val2, val2name);
            if (!is_formula(val1) && !is_formula(val2))
            {
                if (date1 > date2) throw new System.Exception(string.Format(OfficeStrings.dvvErrorNotGreater, val2name, val1name));
            }
        }

        internal override object checkValue(string value, string valuename)
        {
            throw_if_null_or_empty(value, string.Format(OfficeStrings.dvvErrorEmptyValue, valuename));

            if (is_formula(value))
            {
                // A formula yields NaN as its placeholder, and the cast to double in
                // checkTwoValues still succeeds.
                return double.NaN;
            }

            try
            {
                // Parsed with the current culture; any failure, including overflow, becomes the
                // invalid decimal message.
                return double.Parse(value);
            }
            catch
            {
                throw new System.Exception(string.Format(OfficeStrings.dvvErrorInvalidDecimal, valuename));
            }
        }
    }

    /// <summary>
    /// Custom formula rule: values are only required to be non-empty.
    /// </summary>
    internal class DataValidationValidationFormula : DataValidationValidationBase
    {
        internal override void checkTwoValues(string val1, string val2, string val1name, string val2name)
        {
            if (string.IsNullOrEmpty(val1) || string.IsNullOrEmpty(val2))
            {
                throw new System.Exception(string.Format(OfficeStrings.dvvError2Values, val1name, val2name));
            }

            try
            {
                _ = checkValue(val1, val1name);
                _ = checkValue(val2, val2name);
            }
            catch
            {
                // Whichever value fails, the message names the first value.
                throw new System.Exception(string.Format(OfficeStrings.dvvErrorEmptyValue, val1name));
            }
        }

        /// <summary>
        /// Nothing is parsed; null is returned for any non-empty text.
        /// </summary>
        internal override object checkValue(string value, string valuename)
        {
            throw_if_null_or_empty(value, string.Format(OfficeStrings.dvvErrorEmptyValue, valuename));
            return null;
        }
    }

    /// <summary>
    /// Whole number rule; the rule name is kept so that errors about fractions can name the rule.
    /// </summary>
    internal class DataValidationValidationInt : DataValidationValidationBase
    {
        private string _ruleName;

        internal DataValidationValidationInt(string rulename)
        {
            _ruleName = rulename;
        }

        internal override void checkTwoValues(string val1, string val2, string val1name, string val2name)
        {
            if (string.IsNullOrEmpty(val1) || string.IsNullOrEmpty(val2))
            {
                throw new System.Exception(string.Format(OfficeStrings.dvvError2Values, val1name, val2name));
            }

            // The casts succeed because checkValue returns a boxed int on every path that does not
            // throw.
            int date1 = (int)checkValue(val1, val1name);
            int date2 = (int)checkValue(val2, val2name);
            if (!is_formula(val1) && !is_formula(val2))
            {
                if (date1 > date2) throw new System.Exception(string.Format(OfficeStrings.dvvErrorNotGreater, val2name, val1name));
            }
        }

        internal override object checkValue(string value, string valuename)
        {
            throw_if_null_or_empty(value, string.Format(OfficeStrings.dvvErrorEmptyValue, valuename));

            if (is_formula(value))
            {
                // A formula yields 0 as its placeholder.
                return 0;
            }

            double tryD;
            // Despite its name, anyerr is true when the text is a valid double.
            bool anyerr = double.TryParse(value, out tryD);
            try
            {
                return int.Parse(value);
            }
            catch
            {
                // For example "2.5" parses as a double but not as an int, giving the whole number
                // message with the rule name; "abc" gives the decimal message with the value name.
                if (anyerr)
                {
                    throw new System.Exception(string.Format(OfficeStrings.dvvErrorInvalidInt, _ruleName));
                }
                else
                {
                    throw new System.Exception(string.Format(OfficeStrings.dvvErrorInvalidDecimal, valuename));
                }
            }
        }
    }

    /// <summary>
    /// List rule: only the emptiness checks in checkTwoValues can fail.
    /// </summary>
    internal class DataValidationValidationList : DataValidationValidationBase
    {
        internal override void checkTwoValues(string val1, string val2, string val1name, string val2name)
        {
            if (string.IsNullOrEmpty(val1) || string.IsNullOrEmpty(val2))
            {
                throw new System.Exception(string.Format(OfficeStrings.dvvError2Values, val1name, val2name));
            }

            try
            {
                // checkValue here never throws, so this catch is never reached.
                _ = checkValue(val1, val1name);
                _ = checkValue(val2, val2name);
            }
            catch
            {
                throw new System.Exception(string.Format(OfficeStrings.dvvErrorEmptyValue, val1name)); 
            }
        }

        /// <summary>
        /// Any text, even empty or null, is accepted without parsing.
        /// </summary>
        internal override object checkValue(string value, string valuename)
        {
            return null;
        }
    }

    #endregion
}
