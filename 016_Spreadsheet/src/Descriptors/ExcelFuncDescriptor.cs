/*
 * Maps a spreadsheet function name to its description text, which GetDescription reads from the
 * OfficeStrings resource class. The single static method runs the name through one string switch
 * whose labels are upper-case function names. It returns the OfficeStrings property paired with
 * the matched label. Matching is exact and ordinal, so case, spacing and punctuation must agree
 * with a label; anything else, null included, goes to the default branch and yields string.Empty.
 * The class keeps no fields, so each call stands alone and calls can come in any order.
 */
namespace Spreadsheet.Descriptors
{
    using OfficeSuite.Localization.Resources;

    /// <summary>
    /// Static with no fields and no constructor, and GetDescription is its only member. Nothing has
    /// to be set up before a call, and no call can change the result of a later one.
    /// </summary>
    public static class ExcelFuncDescriptor
    {
        /// <summary>
        /// Finds the description for funcName by comparing the whole string against each case
        /// label. The comparison is ordinal and case-sensitive: "SUM" returns Excel_func_SUM, while
        /// "sum", "Sum", " SUM" or "SUM " match nothing and return string.Empty. A null funcName
        /// does not throw; it matches no constant label and takes the default branch. Callers
        /// passing typed or parsed names must trim and upper-case them first to get a hit.
        /// </summary>
        public static string GetDescription(string funcName)
        {
            // Declared without a value, so C# definite assignment requires every path through the
            // switch to set it before the return. A new case section that breaks without assigning
            // result fails to compile; it cannot return an unset value.
            string result;

            // Each label is a distinct compile-time constant, so the order of the sections has no
            // effect on which one matches. A second section reusing an existing label is a compile
            // error, which keeps each name tied to exactly one string.
            switch (funcName)
            {
                // Every section has the same shape: assign the OfficeStrings property named
                // Excel_func_ followed by the label, then break. Keep that pattern when adding
                // names. The compiler checks only that the property exists, not that it belongs to
                // the label above it, so a copy-paste slip would compile and return the wrong
                // text.
                case "ABS":
                    // The property is read only when this branch is taken. A call touches at most
                    // one OfficeStrings property, and the default branch touches none.
                    result = OfficeStrings.Excel_func_ABS;
                    // C# forbids falling through from a non-empty section. Deleting this break is
                    // a compile error, not a silent slide into the next case.
                    break;

                case "ACCRINT":
                    result = OfficeStrings.Excel_func_ACCRINT;
                    break;

                // Matching is on the whole string, so there is no prefix overlap: "ACCRINT" lands
                // on the section above and "ACCRINTM" on this one. A trailing letter is enough to
                // select a different description.
                case "ACCRINTM":
                    result = OfficeStrings.Excel_func_ACCRINTM;
                    break;

                case "ACOS":
                    result = OfficeStrings.Excel_func_ACOS;
                    break;

                // "ACOS" and "ACOSH" reach different sections even though one label begins with
                // the other. Neither input can reach the other's string.
                case "ACOSH":
                    result = OfficeStrings.Excel_func_ACOSH;
                    break;

                case "ADDRESS":
                    result = OfficeStrings.Excel_func_ADDRESS;
                    break;

                case "AMORDEGRC":
                    result = OfficeStrings.Excel_func_AMORDEGRC;
                    break;

                case "AMORLINC":
                    result = OfficeStrings.Excel_func_AMORLINC;
                    break;

                case "AND":
                    result = OfficeStrings.Excel_func_AND;
                    break;

                case "AREAS":
                    result = OfficeStrings.Excel_func_AREAS;
                    break;

                case "ASC":
                    result = OfficeStrings.Excel_func_ASC;
                    break;

                case "ASIN":
                    result = OfficeStrings.Excel_func_ASIN;
                    break;

                case "ASINH":
                    result = OfficeStrings.Excel_func_ASINH;
                    break;

                case "ATAN":
                    result = OfficeStrings.Excel_func_ATAN;
                    break;

                // The digit is part of the label. "ATAN2" reaches this section, "ATAN" reaches the
                // one above, and "ATAN 2" with a space reaches neither and returns string.Empty.
                case "ATAN2":
                    result = OfficeStrings.Excel_func_ATAN2;
                    break;

                case "ATANH":
                    result = OfficeStrings.Excel_func_ATANH;
                    break;

                case "AVEDEV":
                    result = OfficeStrings.Excel_func_AVEDEV;
                    break;

                case "AVERAGE":
                    result = OfficeStrings.Excel_func_AVERAGE;
                    break;

                // Exact matching separates "AVERAGE" from "AVERAGEA". Each input gets its own
                // resource string regardless of which label appears first in the switch.
                case "AVERAGEA":
                    result = OfficeStrings.Excel_func_AVERAGEA;
                    break;

                case "AVERAGEIF":
                    result = OfficeStrings.Excel_func_AVERAGEIF;
                    break;

                // "AVERAGEIF" and "AVERAGEIFS" differ by one trailing letter and map to separate
                // properties. An input with extra trailing text, such as "AVERAGEIFSX", matches
                // neither.
                case "AVERAGEIFS":
                    result = OfficeStrings.Excel_func_AVERAGEIFS;
                    break;

                case "BAHTTEXT":
                    result = OfficeStrings.Excel_func_BAHTTEXT;
                    break;

                case "BESSELI":
                    result = OfficeStrings.Excel_func_BESSELI;
                    break;

                case "BESSELJ":
                    result = OfficeStrings.Excel_func_BESSELJ;
                    break;

                case "BESSELK":
                    result = OfficeStrings.Excel_func_BESSELK;
                    break;

                case "BESSELY":
                    result = OfficeStrings.Excel_func_BESSELY;
                    break;

                case "BETADIST":
                    result = OfficeStrings.Excel_func_BETADIST;
                    break;

                case "BETAINV":
                    result = OfficeStrings.Excel_func_BETAINV;
                    break;

                // The label is the literal seven characters "BIN2DEC". A spelled-out or lower-case
                // variant such as "bin2dec" returns string.Empty because no normalisation happens
                // in this method.
                case "BIN2DEC":
                    result = OfficeStrings.Excel_func_BIN2DEC;
                    break;

                case "BIN2HEX":
                    result = OfficeStrings.Excel_func_BIN2HEX;
                    break;

                case "BIN2OCT":
                    result = OfficeStrings.Excel_func_BIN2OCT;
                    break;

                case "BINOMDIST":
                    result = OfficeStrings.Excel_func_BINOMDIST;
                    break;

                // The label is compared as plain text only. Reaching this section just returns the
                // matching description string; nothing is invoked or evaluated.
                case "CALL":
                    result = OfficeStrings.Excel_func_CALL;
                    break;

                case "CEILING":
                    result = OfficeStrings.Excel_func_CEILING;
                    break;

                case "CELL":
                    result = OfficeStrings.Excel_func_CELL;
                    break;

                case "CHAR":
                    result = OfficeStrings.Excel_func_CHAR;
                    break;

                case "CHIDIST":
                    result = OfficeStrings.Excel_func_CHIDIST;
                    break;

                case "CHIINV":
                    result = OfficeStrings.Excel_func_CHIINV;
                    break;

                case "CHITEST":
                    result = OfficeStrings.Excel_func_CHITEST;
                    break;

                case "CHOOSE":
                    result = OfficeStrings.Excel_func_CHOOSE;
                    break;

                case "CODE":
                    result = OfficeStrings.Excel_func_CODE;
                    break;

                case "COLUMN":
                    result = OfficeStrings.Excel_func_COLUMN;
                    break;

                case "COLUMNS":
                    result = OfficeStrings.Excel_func_COLUMNS;
                    break;

                case "COMBIN":
                    result = OfficeStrings.Excel_func_COMBIN;
                    break;

                case "COMPLEX":
                    result = OfficeStrings.Excel_func_COMPLEX;
                    break;

                // Labels have no length limit. A long name such as "CONCATENATE" matches the same
                // way as a short one, by full ordinal equality.
                case "CONCATENATE":
                    result = OfficeStrings.Excel_func_CONCATENATE;
                    break;

                case "CONFIDENCE":
                    result = OfficeStrings.Excel_func_CONFIDENCE;
                    break;

                case "CONVERT":
                    result = OfficeStrings.Excel_func_CONVERT;
                    break;

                case "CORREL":
                    result = OfficeStrings.Excel_func_CORREL;
                    break;

                case "COS":
                    result = OfficeStrings.Excel_func_COS;
                    break;

                case "COSH":
                    result = OfficeStrings.Excel_func_COSH;
                    break;

                case "COUNT":
                    result = OfficeStrings.Excel_func_COUNT;
                    break;

                case "COUNTA":
                    result = OfficeStrings.Excel_func_COUNTA;
                    break;

                case "COUNTBLANK":
                    result = OfficeStrings.Excel_func_COUNTBLANK;
                    break;

                case "COUNTIF":
                    result = OfficeStrings.Excel_func_COUNTIF;
                    break;

                // "COUNTIF" and "COUNTIFS" are separate labels. An input of "COUNTIFS" selects
                // Excel_func_COUNTIFS and never the section above it.
                case "COUNTIFS":
                    result = OfficeStrings.Excel_func_COUNTIFS;
                    break;

                case "COUPDAYBS":
                    result = OfficeStrings.Excel_func_COUPDAYBS;
                    break;

                case "COUPDAYS":
                    result = OfficeStrings.Excel_func_COUPDAYS;
                    break;

                case "COUPDAYSNC":
                    result = OfficeStrings.Excel_func_COUPDAYSNC;
                    break;

                case "COUPNCD":
                    result = OfficeStrings.Excel_func_COUPNCD;
                    break;

                case "COUPNUM":
                    result = OfficeStrings.Excel_func_COUPNUM;
                    break;

                case "COUPPCD":
                    result = OfficeStrings.Excel_func_COUPPCD;
                    break;

                case "COVAR":
                    result = OfficeStrings.Excel_func_COVAR;
                    break;

                case "CRITBINOM":
                    result = OfficeStrings.Excel_func_CRITBINOM;
                    break;

                case "CUMIPMT":
                    result = OfficeStrings.Excel_func_CUMIPMT;
                    break;

                case "CUMPRINC":
                    result = OfficeStrings.Excel_func_CUMPRINC;
                    break;

                case "DATE":
                    result = OfficeStrings.Excel_func_DATE;
                    break;

                case "DATEVALUE":
                    result = OfficeStrings.Excel_func_DATEVALUE;
                    break;

                case "DAVERAGE":
                    result = OfficeStrings.Excel_func_DAVERAGE;
                    break;

                case "DAY":
                    result = OfficeStrings.Excel_func_DAY;
                    break;

                // "DAYS360" is matched here, while plain "DAYS" has its own section near the end
                // of the switch. Their distance apart in the list does not matter, because labels
                // are matched by value, not by position.
                case "DAYS360":
                    result = OfficeStrings.Excel_func_DAYS360;
                    break;

                // Two-character label. "DB" matches only the exact two-character input; "DDB" just
                // below and "DBCS" near the end each need their full spelling.
                case "DB":
                    result = OfficeStrings.Excel_func_DB;
                    break;

                case "DCOUNT":
                    result = OfficeStrings.Excel_func_DCOUNT;
                    break;

                case "DDB":
                    result = OfficeStrings.Excel_func_DDB;
                    break;

                case "DEC2BIN":
                    result = OfficeStrings.Excel_func_DEC2BIN;
                    break;

                case "DEC2HEX":
                    result = OfficeStrings.Excel_func_DEC2HEX;
                    break;

                case "DEC2OCT":
                    result = OfficeStrings.Excel_func_DEC2OCT;
                    break;

                case "DEGREES":
                    result = OfficeStrings.Excel_func_DEGREES;
                    break;

                case "DELTA":
                    result = OfficeStrings.Excel_func_DELTA;
                    break;

                case "DEVSQ":
                    result = OfficeStrings.Excel_func_DEVSQ;
                    break;

                case "DGET":
                    result = OfficeStrings.Excel_func_DGET;
                    break;

                // The label is only compared, so its meaning plays no part in the lookup. "DISC"
                // with any other casing or surrounding whitespace falls to the default branch.
                case "DISC":
                    result = OfficeStrings.Excel_func_DISC;
                    break;

                case "DMAX":
                    result = OfficeStrings.Excel_func_DMAX;
                    break;

                case "DMIN":
                    result = OfficeStrings.Excel_func_DMIN;
                    break;

                case "DOLLAR":
                    result = OfficeStrings.Excel_func_DOLLAR;
                    break;

                case "DOLLARDE":
                    result = OfficeStrings.Excel_func_DOLLARDE;
                    break;

                case "DOLLARFR":
                    result = OfficeStrings.Excel_func_DOLLARFR;
                    break;

                case "DPRODUCT":
                    result = OfficeStrings.Excel_func_DPRODUCT;
                    break;

                case "DSTDEV":
                    result = OfficeStrings.Excel_func_DSTDEV;
                    break;

                case "DSTDEVP":
                    result = OfficeStrings.Excel_func_DSTDEVP;
                    break;

                case "DSUM":
                    result = OfficeStrings.Excel_func_DSUM;
                    break;

                case "DURATION":
                    result = OfficeStrings.Excel_func_DURATION;
                    break;

                case "DVAR":
                    result = OfficeStrings.Excel_func_DVAR;
                    break;

                case "DVARP":
                    result = OfficeStrings.Excel_func_DVARP;
                    break;

                case "EDATE":
                    result = OfficeStrings.Excel_func_EDATE;
                    break;

                case "EFFECT":
                    result = OfficeStrings.Excel_func_EFFECT;
                    break;

                case "EOMONTH":
                    result = OfficeStrings.Excel_func_EOMONTH;
                    break;

                case "ERF":
                    result = OfficeStrings.Excel_func_ERF;
                    break;

                case "ERFC":
                    result = OfficeStrings.Excel_func_ERFC;
                    break;

                // This label uses an underscore. An input spelled "ERROR.TYPE" with a dot matches
                // no label and returns string.Empty, so callers must pass the underscore form to
                // reach this text.
                case "ERROR_TYPE":
                    result = OfficeStrings.Excel_func_ERROR_TYPE;
                    break;

                case "EVEN":
                    result = OfficeStrings.Excel_func_EVEN;
                    break;

                case "EXACT":
                    result = OfficeStrings.Excel_func_EXACT;
                    break;

                case "EXP":
                    result = OfficeStrings.Excel_func_EXP;
                    break;

                case "EXPONDIST":
                    result = OfficeStrings.Excel_func_EXPONDIST;
                    break;

                case "FACT":
                    result = OfficeStrings.Excel_func_FACT;
                    break;

                // "FALSE" here is a string constant, not the C# literal false. Only the exact
                // upper-case text matches; "False" or "false" returns string.Empty.
                case "FALSE":
                    result = OfficeStrings.Excel_func_FALSE;
                    break;

                case "FDIST":
                    result = OfficeStrings.Excel_func_FDIST;
                    break;

                case "FIND":
                    result = OfficeStrings.Excel_func_FIND;
                    break;

                case "FINV":
                    result = OfficeStrings.Excel_func_FINV;
                    break;

                case "FISHER":
                    result = OfficeStrings.Excel_func_FISHER;
                    break;

                case "FISHERINV":
                    result = OfficeStrings.Excel_func_FISHERINV;
                    break;

                case "FIXED":
                    result = OfficeStrings.Excel_func_FIXED;
                    break;

                case "FLOOR":
                    result = OfficeStrings.Excel_func_FLOOR;
                    break;

                case "FORECAST":
                    result = OfficeStrings.Excel_func_FORECAST;
                    break;

                case "FREQUENCY":
                    result = OfficeStrings.Excel_func_FREQUENCY;
                    break;

                case "FV":
                    result = OfficeStrings.Excel_func_FV;
                    break;

                case "FVSCHEDULE":
                    result = OfficeStrings.Excel_func_FVSCHEDULE;
                    break;

                case "GAMMADIST":
                    result = OfficeStrings.Excel_func_GAMMADIST;
                    break;

                case "GAMMAINV":
                    result = OfficeStrings.Excel_func_GAMMAINV;
                    break;

                case "GAMMALN":
                    result = OfficeStrings.Excel_func_GAMMALN;
                    break;

                case "GEOMEAN":
                    result = OfficeStrings.Excel_func_GEOMEAN;
                    break;

                case "GESTEP":
                    result = OfficeStrings.Excel_func_GESTEP;
                    break;

                // Long and compound names follow the same rule: "GETPIVOTDATA" must arrive as one
                // upper-case token with no separators to select this property.
                case "GETPIVOTDATA":
                    result = OfficeStrings.Excel_func_GETPIVOTDATA;
                    break;

                case "GROWTH":
                    result = OfficeStrings.Excel_func_GROWTH;
                    break;

                case "HARMEAN":
                    result = OfficeStrings.Excel_func_HARMEAN;
                    break;

                case "HEX2BIN":
                    result = OfficeStrings.Excel_func_HEX2BIN;
                    break;

                case "HEX2DEC":
                    result = OfficeStrings.Excel_func_HEX2DEC;
                    break;

                case "HEX2OCT":
                    result = OfficeStrings.Excel_func_HEX2OCT;
                    break;

                case "HLOOKUP":
                    result = OfficeStrings.Excel_func_HLOOKUP;
                    break;

                case "HOUR":
                    result = OfficeStrings.Excel_func_HOUR;
                    break;

                case "HYPERLINK":
                    result = OfficeStrings.Excel_func_HYPERLINK;
                    break;

                case "HYPGEOMDIST":
                    result = OfficeStrings.Excel_func_HYPGEOMDIST;
                    break;

                // Short label "IF". "IFERROR" below is a separate whole-string match, so an input
                // of "IFERROR" never lands here.
                case "IF":
                    result = OfficeStrings.Excel_func_IF;
                    break;

                case "IFERROR":
                    result = OfficeStrings.Excel_func_IFERROR;
                    break;

                // The labels starting with IM are each separate constants. "IMABS" matches only
                // itself, and the shared prefix gives no grouping or fallback among them.
                case "IMABS":
                    result = OfficeStrings.Excel_func_IMABS;
                    break;

                case "IMAGINARY":
                    result = OfficeStrings.Excel_func_IMAGINARY;
                    break;

                case "IMARGUMENT":
                    result = OfficeStrings.Excel_func_IMARGUMENT;
                    break;

                case "IMCONJUGATE":
                    result = OfficeStrings.Excel_func_IMCONJUGATE;
                    break;

                case "IMCOS":
                    result = OfficeStrings.Excel_func_IMCOS;
                    break;

                case "IMDIV":
                    result = OfficeStrings.Excel_func_IMDIV;
                    break;

                case "IMEXP":
                    result = OfficeStrings.Excel_func_IMEXP;
                    break;

                case "IMLN":
                    result = OfficeStrings.Excel_func_IMLN;
                    break;

                // "IMLOG10" and "IMLOG2" differ only in their trailing digits. Each maps to its
                // own property, and "IMLOG" alone matches neither.
                case "IMLOG10":
                    result = OfficeStrings.Excel_func_IMLOG10;
                    break;

                case "IMLOG2":
                    result = OfficeStrings.Excel_func_IMLOG2;
                    break;

                case "IMPOWER":
                    result = OfficeStrings.Excel_func_IMPOWER;
                    break;

                case "IMPRODUCT":
                    result = OfficeStrings.Excel_func_IMPRODUCT;
                    break;

                case "IMREAL":
                    result = OfficeStrings.Excel_func_IMREAL;
                    break;

                case "IMSIN":
                    result = OfficeStrings.Excel_func_IMSIN;
                    break;

                case "IMSQRT":
                    result = OfficeStrings.Excel_func_IMSQRT;
                    break;

                case "IMSUB":
                    result = OfficeStrings.Excel_func_IMSUB;
                    break;

                case "IMSUM":
                    result = OfficeStrings.Excel_func_IMSUM;
                    break;

                case "INDEX":
                    result = OfficeStrings.Excel_func_INDEX;
                    break;

                case "INDIRECT":
                    result = OfficeStrings.Excel_func_INDIRECT;
                    break;

                case "INFO":
                    result = OfficeStrings.Excel_func_INFO;
                    break;

                case "INT":
                    result = OfficeStrings.Excel_func_INT;
                    break;

                case "INTERCEPT":
                    result = OfficeStrings.Excel_func_INTERCEPT;
                    break;

                case "INTRATE":
                    result = OfficeStrings.Excel_func_INTRATE;
                    break;

                case "IPMT":
                    result = OfficeStrings.Excel_func_IPMT;
                    break;

                case "IRR":
                    result = OfficeStrings.Excel_func_IRR;
                    break;

                case "ISBLANK":
                    result = OfficeStrings.Excel_func_ISBLANK;
                    break;

                case "ISERR":
                    result = OfficeStrings.Excel_func_ISERR;
                    break;

                case "ISERROR":
                    result = OfficeStrings.Excel_func_ISERROR;
                    break;

                case "ISEVEN":
                    result = OfficeStrings.Excel_func_ISEVEN;
                    break;

                case "ISLOGICAL":
                    result = OfficeStrings.Excel_func_ISLOGICAL;
                    break;

                case "ISNA":
                    result = OfficeStrings.Excel_func_ISNA;
                    break;

                case "ISNONTEXT":
                    result = OfficeStrings.Excel_func_ISNONTEXT;
                    break;

                case "ISNUMBER":
                    result = OfficeStrings.Excel_func_ISNUMBER;
                    break;

                case "ISODD":
                    result = OfficeStrings.Excel_func_ISODD;
                    break;

                case "ISREF":
                    result = OfficeStrings.Excel_func_ISREF;
                    break;

                case "ISTEXT":
                    result = OfficeStrings.Excel_func_ISTEXT;
                    break;

                // This section sits after "ISTEXT" rather than in strict alphabetical order. The
                // match is unaffected because the switch chooses by value; only the search by eye
                // for a label is harder.
                case "ISPMT":
                    result = OfficeStrings.Excel_func_ISPMT;
                    break;

                // "JIS" and "ASC", further up, are independent labels. Each returns only its own
                // property.
                case "JIS":
                    result = OfficeStrings.Excel_func_JIS;
                    break;

                case "KURT":
                    result = OfficeStrings.Excel_func_KURT;
                    break;

                case "LARGE":
                    result = OfficeStrings.Excel_func_LARGE;
                    break;

                case "LEFT":
                    result = OfficeStrings.Excel_func_LEFT;
                    break;

                case "LEN":
                    result = OfficeStrings.Excel_func_LEN;
                    break;

                case "LINEST":
                    result = OfficeStrings.Excel_func_LINEST;
                    break;

                case "LN":
                    result = OfficeStrings.Excel_func_LN;
                    break;

                // "LOG" matches only the three-letter input. "LOG10" has the next section, so
                // "LOG10" is never shortened to this case.
                case "LOG":
                    result = OfficeStrings.Excel_func_LOG;
                    break;

                case "LOG10":
                    result = OfficeStrings.Excel_func_LOG10;
                    break;

                case "LOGEST":
                    result = OfficeStrings.Excel_func_LOGEST;
                    break;

                case "LOGINV":
                    result = OfficeStrings.Excel_func_LOGINV;
                    break;

                case "LOGNORMDIST":
                    result = OfficeStrings.Excel_func_LOGNORMDIST;
                    break;

                case "LOOKUP":
                    result = OfficeStrings.Excel_func_LOOKUP;
                    break;

                case "LOWER":
                    result = OfficeStrings.Excel_func_LOWER;
                    break;

                case "MATCH":
                    result = OfficeStrings.Excel_func_MATCH;
                    break;

                // "MAX" and "MAXA" are separate labels. The same pairing holds for "MIN" and
                // "MINA" further down; each input reaches exactly one property.
                case "MAX":
                    result = OfficeStrings.Excel_func_MAX;
                    break;

                case "MAXA":
                    result = OfficeStrings.Excel_func_MAXA;
                    break;

                case "MDETERM":
                    result = OfficeStrings.Excel_func_MDETERM;
                    break;

                case "MDURATION":
                    result = OfficeStrings.Excel_func_MDURATION;
                    break;

                case "MEDIAN":
                    result = OfficeStrings.Excel_func_MEDIAN;
                    break;

                case "MID":
                    result = OfficeStrings.Excel_func_MID;
                    break;

                case "MIN":
                    result = OfficeStrings.Excel_func_MIN;
                    break;

                case "MINA":
                    result = OfficeStrings.Excel_func_MINA;
                    break;

                case "MINUTE":
                    result = OfficeStrings.Excel_func_MINUTE;
                    break;

                case "MINVERSE":
                    result = OfficeStrings.Excel_func_MINVERSE;
                    break;

                case "MIRR":
                    result = OfficeStrings.Excel_func_MIRR;
                    break;

                case "MMULT":
                    result = OfficeStrings.Excel_func_MMULT;
                    break;

                case "MOD":
                    result = OfficeStrings.Excel_func_MOD;
                    break;

                case "MODE":
                    result = OfficeStrings.Excel_func_MODE;
                    break;

                case "MONTH":
                    result = OfficeStrings.Excel_func_MONTH;
                    break;

                case "MROUND":
                    result = OfficeStrings.Excel_func_MROUND;
                    break;

                case "MULTINOMIAL":
                    result = OfficeStrings.Excel_func_MULTINOMIAL;
                    break;

                // One-character label. Only the exact string "N" matches; "NA" just below is a
                // different label, and lower-case "n" returns string.Empty.
                case "N":
                    result = OfficeStrings.Excel_func_N;
                    break;

                case "NA":
                    result = OfficeStrings.Excel_func_NA;
                    break;

                case "NEGBINOMDIST":
                    result = OfficeStrings.Excel_func_NEGBINOMDIST;
                    break;

                case "NETWORKDAYS":
                    result = OfficeStrings.Excel_func_NETWORKDAYS;
                    break;

                case "NOMINAL":
                    result = OfficeStrings.Excel_func_NOMINAL;
                    break;

                // An input written with a dot, such as "NORM.DIST", matches no label here and
                // returns string.Empty. Only the undotted "NORMDIST" reaches this property.
                case "NORMDIST":
                    result = OfficeStrings.Excel_func_NORMDIST;
                    break;

                case "NORMINV":
                    result = OfficeStrings.Excel_func_NORMINV;
                    break;

                case "NORMSDIST":
                    result = OfficeStrings.Excel_func_NORMSDIST;
                    break;

                case "NORMSINV":
                    result = OfficeStrings.Excel_func_NORMSINV;
                    break;

                case "NOT":
                    result = OfficeStrings.Excel_func_NOT;
                    break;

                case "NOW":
                    result = OfficeStrings.Excel_func_NOW;
                    break;

                case "NPER":
                    result = OfficeStrings.Excel_func_NPER;
                    break;

                case "NPV":
                    result = OfficeStrings.Excel_func_NPV;
                    break;

                case "OCT2BIN":
                    result = OfficeStrings.Excel_func_OCT2BIN;
                    break;

                case "OCT2DEC":
                    result = OfficeStrings.Excel_func_OCT2DEC;
                    break;

                case "OCT2HEX":
                    result = OfficeStrings.Excel_func_OCT2HEX;
                    break;

                case "ODD":
                    result = OfficeStrings.Excel_func_ODD;
                    break;

                case "ODDFPRICE":
                    result = OfficeStrings.Excel_func_ODDFPRICE;
                    break;

                case "ODDFYIELD":
                    result = OfficeStrings.Excel_func_ODDFYIELD;
                    break;

                case "ODDLPRICE":
                    result = OfficeStrings.Excel_func_ODDLPRICE;
                    break;

                case "ODDLYIELD":
                    result = OfficeStrings.Excel_func_ODDLYIELD;
                    break;

                case "OFFSET":
                    result = OfficeStrings.Excel_func_OFFSET;
                    break;

                // Short label "OR". Any input that merely contains these letters, such as "XOR",
                // does not match, because comparison is of the entire string.
                case "OR":
                    result = OfficeStrings.Excel_func_OR;
                    break;

                case "PEARSON":
                    result = OfficeStrings.Excel_func_PEARSON;
                    break;

                case "PERCENTILE":
                    result = OfficeStrings.Excel_func_PERCENTILE;
                    break;

                case "PERCENTRANK":
                    result = OfficeStrings.Excel_func_PERCENTRANK;
                    break;

                case "PERMUT":
                    result = OfficeStrings.Excel_func_PERMUT;
                    break;

                case "PHONETIC":
                    result = OfficeStrings.Excel_func_PHONETIC;
                    break;

                case "PI":
                    result = OfficeStrings.Excel_func_PI;
                    break;

                case "PMT":
                    result = OfficeStrings.Excel_func_PMT;
                    break;

                case "POISSON":
                    result = OfficeStrings.Excel_func_POISSON;
                    break;

                case "POWER":
                    result = OfficeStrings.Excel_func_POWER;
                    break;

                case "PPMT":
                    result = OfficeStrings.Excel_func_PPMT;
                    break;

                case "PRICE":
                    result = OfficeStrings.Excel_func_PRICE;
                    break;

                case "PRICEDISC":
                    result = OfficeStrings.Excel_func_PRICEDISC;
                    break;

                case "PRICEMAT":
                    result = OfficeStrings.Excel_func_PRICEMAT;
                    break;

                case "PROB":
                    result = OfficeStrings.Excel_func_PROB;
                    break;

                case "PRODUCT":
                    result = OfficeStrings.Excel_func_PRODUCT;
                    break;

                case "PROPER":
                    result = OfficeStrings.Excel_func_PROPER;
                    break;

                case "PV":
                    result = OfficeStrings.Excel_func_PV;
                    break;

                case "QUARTILE":
                    result = OfficeStrings.Excel_func_QUARTILE;
                    break;

                case "QUOTIENT":
                    result = OfficeStrings.Excel_func_QUOTIENT;
                    break;

                case "RADIANS":
                    result = OfficeStrings.Excel_func_RADIANS;
                    break;

                case "RAND":
                    result = OfficeStrings.Excel_func_RAND;
                    break;

                case "RANK":
                    result = OfficeStrings.Excel_func_RANK;
                    break;

                case "RATE":
                    result = OfficeStrings.Excel_func_RATE;
                    break;

                case "RECEIVED":
                    result = OfficeStrings.Excel_func_RECEIVED;
                    break;

                // Underscore label, like "ERROR_TYPE". The input must contain the underscore
                // exactly, and a dotted or spaced variant falls to the default branch.
                case "REGISTER_ID":
                    result = OfficeStrings.Excel_func_REGISTER_ID;
                    break;

                case "REPLACE":
                    result = OfficeStrings.Excel_func_REPLACE;
                    break;

                case "REPT":
                    result = OfficeStrings.Excel_func_REPT;
                    break;

                case "RIGHT":
                    result = OfficeStrings.Excel_func_RIGHT;
                    break;

                case "ROMAN":
                    result = OfficeStrings.Excel_func_ROMAN;
                    break;

                case "ROUND":
                    result = OfficeStrings.Excel_func_ROUND;
                    break;

                case "ROUNDDOWN":
                    result = OfficeStrings.Excel_func_ROUNDDOWN;
                    break;

                case "ROUNDUP":
                    result = OfficeStrings.Excel_func_ROUNDUP;
                    break;

                case "ROW":
                    result = OfficeStrings.Excel_func_ROW;
                    break;

                case "ROWS":
                    result = OfficeStrings.Excel_func_ROWS;
                    break;

                case "RSQ":
                    result = OfficeStrings.Excel_func_RSQ;
                    break;

                case "SEARCH":
                    result = OfficeStrings.Excel_func_SEARCH;
                    break;

                // "SEARCH" and "SEARCHB" are distinct. The trailing "B" picks this property, and
                // "SEARCH" alone takes the section above.
                case "SEARCHB":
                    result = OfficeStrings.Excel_func_SEARCHB;
                    break;

                case "SECOND":
                    result = OfficeStrings.Excel_func_SECOND;
                    break;

                case "SERIESSUM":
                    result = OfficeStrings.Excel_func_SERIESSUM;
                    break;

                case "SIGN":
                    result = OfficeStrings.Excel_func_SIGN;
                    break;

                case "SIN":
                    result = OfficeStrings.Excel_func_SIN;
                    break;

                case "SINH":
                    result = OfficeStrings.Excel_func_SINH;
                    break;

                case "SKEW":
                    result = OfficeStrings.Excel_func_SKEW;
                    break;

                case "SLN":
                    result = OfficeStrings.Excel_func_SLN;
                    break;

                case "SLOPE":
                    result = OfficeStrings.Excel_func_SLOPE;
                    break;

                case "SMALL":
                    result = OfficeStrings.Excel_func_SMALL;
                    break;

                // Another underscore label. "SQL_REQUEST" must match character for character,
                // including case, to return this property.
                case "SQL_REQUEST":
                    result = OfficeStrings.Excel_func_SQL_REQUEST;
                    break;

                case "SQRT":
                    result = OfficeStrings.Excel_func_SQRT;
                    break;

                case "SQRTPI":
                    result = OfficeStrings.Excel_func_SQRTPI;
                    break;

                case "STANDARDIZE":
                    result = OfficeStrings.Excel_func_STANDARDIZE;
                    break;

                case "STDEV":
                    result = OfficeStrings.Excel_func_STDEV;
                    break;

                case "STDEVA":
                    result = OfficeStrings.Excel_func_STDEVA;
                    break;

                case "STDEVP":
                    result = OfficeStrings.Excel_func_STDEVP;
                    break;

                case "STDEVPA":
                    result = OfficeStrings.Excel_func_STDEVPA;
                    break;

                case "STEYX":
                    result = OfficeStrings.Excel_func_STEYX;
                    break;

                case "SUBSTITUTE":
                    result = OfficeStrings.Excel_func_SUBSTITUTE;
                    break;

                case "SUBTOTAL":
                    result = OfficeStrings.Excel_func_SUBTOTAL;
                    break;

                case "SUM":
                    result = OfficeStrings.Excel_func_SUM;
                    break;

                case "SUMIF":
                    result = OfficeStrings.Excel_func_SUMIF;
                    break;

                case "SUMIFS":
                    result = OfficeStrings.Excel_func_SUMIFS;
                    break;

                case "SUMPRODUCT":
                    result = OfficeStrings.Excel_func_SUMPRODUCT;
                    break;

                case "SUMSQ":
                    result = OfficeStrings.Excel_func_SUMSQ;
                    break;

                // The labels "SUMX2MY2", "SUMX2PY2" and "SUMXMY2" differ by single characters in
                // the middle. Exact comparison keeps them apart: "SUMXMY2" reaches only its own
                // section two further down.
                case "SUMX2MY2":
                    result = OfficeStrings.Excel_func_SUMX2MY2;
                    break;

                case "SUMX2PY2":
                    result = OfficeStrings.Excel_func_SUMX2PY2;
                    break;

                case "SUMXMY2":
                    result = OfficeStrings.Excel_func_SUMXMY2;
                    break;

                case "SYD":
                    result = OfficeStrings.Excel_func_SYD;
                    break;

                // One-character label "T". It matches only that exact input; "TAN", "TEXT" and the
                // other labels beginning with T each need their full text.
                case "T":
                    result = OfficeStrings.Excel_func_T;
                    break;

                case "TAN":
                    result = OfficeStrings.Excel_func_TAN;
                    break;

                case "TANH":
                    result = OfficeStrings.Excel_func_TANH;
                    break;

                case "TBILLEQ":
                    result = OfficeStrings.Excel_func_TBILLEQ;
                    break;

                case "TBILLPRICE":
                    result = OfficeStrings.Excel_func_TBILLPRICE;
                    break;

                case "TBILLYIELD":
                    result = OfficeStrings.Excel_func_TBILLYIELD;
                    break;

                case "TDIST":
                    result = OfficeStrings.Excel_func_TDIST;
                    break;

                case "TEXT":
                    result = OfficeStrings.Excel_func_TEXT;
                    break;

                case "TIME":
                    result = OfficeStrings.Excel_func_TIME;
                    break;

                case "TIMEVALUE":
                    result = OfficeStrings.Excel_func_TIMEVALUE;
                    break;

                case "TINV":
                    result = OfficeStrings.Excel_func_TINV;
                    break;

                case "TODAY":
                    result = OfficeStrings.Excel_func_TODAY;
                    break;

                case "TRANSPOSE":
                    result = OfficeStrings.Excel_func_TRANSPOSE;
                    break;

                case "TREND":
                    result = OfficeStrings.Excel_func_TREND;
                    break;

                case "TRIM":
                    result = OfficeStrings.Excel_func_TRIM;
                    break;

                case "TRIMMEAN":
                    result = OfficeStrings.Excel_func_TRIMMEAN;
                    break;

                // String constant "TRUE", not the C# literal true. Casing must match exactly, as
                // with "FALSE".
                case "TRUE":
                    result = OfficeStrings.Excel_func_TRUE;
                    break;

                case "TRUNC":
                    result = OfficeStrings.Excel_func_TRUNC;
                    break;

                case "TTEST":
                    result = OfficeStrings.Excel_func_TTEST;
                    break;

                case "TYPE":
                    result = OfficeStrings.Excel_func_TYPE;
                    break;

                case "UPPER":
                    result = OfficeStrings.Excel_func_UPPER;
                    break;

                case "VALUE":
                    result = OfficeStrings.Excel_func_VALUE;
                    break;

                case "VAR":
                    result = OfficeStrings.Excel_func_VAR;
                    break;

                case "VARA":
                    result = OfficeStrings.Excel_func_VARA;
                    break;

                case "VARP":
                    result = OfficeStrings.Excel_func_VARP;
                    break;

                case "VARPA":
                    result = OfficeStrings.Excel_func_VARPA;
                    break;

                case "VDB":
                    result = OfficeStrings.Excel_func_VDB;
                    break;

                case "VLOOKUP":
                    result = OfficeStrings.Excel_func_VLOOKUP;
                    break;

                case "WEEKDAY":
                    result = OfficeStrings.Excel_func_WEEKDAY;
                    break;

                case "WEIBULL":
                    result = OfficeStrings.Excel_func_WEIBULL;
                    break;

                case "WORKDAY":
                    result = OfficeStrings.Excel_func_WORKDAY;
                    break;

                case "XIRR":
                    result = OfficeStrings.Excel_func_XIRR;
                    break;

                case "XNPV":
                    result = OfficeStrings.Excel_func_XNPV;
                    break;

                case "YEAR":
                    result = OfficeStrings.Excel_func_YEAR;
                    break;

                case "YIELD":
                    result = OfficeStrings.Excel_func_YIELD;
                    break;

                case "YIELDDISC":
                    result = OfficeStrings.Excel_func_YIELDDISC;
                    break;

                case "YIELDMAT":
                    result = OfficeStrings.Excel_func_YIELDMAT;
                    break;

                // The alphabetical run of labels ends here. The sections after this one are in no
                // particular order, which is harmless to matching because each label is unique.
                case "ZTEST":
                    result = OfficeStrings.Excel_func_ZTEST;
                    break;

                // Placed after "ZTEST" instead of among the F labels. New names can be added
                // anywhere in the switch; what matters is that the label is not already used,
                // which the compiler enforces.
                case "FTEST":
                    result = OfficeStrings.Excel_func_FTEST;
                    break;

                // Appended after the alphabetical run. Its position gives it no priority;
                // "DATEDIF" matches here purely by equality with the label.
                case "DATEDIF":
                    result = OfficeStrings.Excel_func_DATEDIF;
                    break;

                // "DBCS" matches only the four-character input. The two-character "DB" near the
                // top of the switch stays a separate case despite the shared prefix.
                case "DBCS":
                    result = OfficeStrings.Excel_func_DBCS;
                    break;

                // Like every appended section, this one follows the Excel_func_ plus label naming.
                // Checking that pairing is the main guard against returning another name's text.
                case "USDOLLAR":
                    result = OfficeStrings.Excel_func_USDOLLAR;
                    break;

                case "UNICHAR":
                    result = OfficeStrings.Excel_func_UNICHAR;
                    break;

                case "UNICODE":
                    result = OfficeStrings.Excel_func_UNICODE;
                    break;

                case "CLEAN":
                    result = OfficeStrings.Excel_func_CLEAN;
                    break;

                case "DCOUNTA":
                    result = OfficeStrings.Excel_func_DCOUNTA;
                    break;

                // The label and property keep the same naming pattern; nothing here converts or
                // computes anything. The method only hands back the stored description for
                // "EUROCONVERT".
                case "EUROCONVERT":
                    result = OfficeStrings.Excel_func_EUROCONVERT;
                    break;

                case "YEARFRAC":
                    result = OfficeStrings.Excel_func_YEARFRAC;
                    break;

                // The plain "DAYS" label. "DAYS360", much earlier in the switch, has its own
                // section, and neither input can reach the other's property.
                case "DAYS":
                    result = OfficeStrings.Excel_func_DAYS;
                    break;

                // Reached for null, the empty string, names with different casing or whitespace,
                // dotted or spaced variants, and any name not listed as a label. The empty result
                // does not reveal which of these caused the miss.
                default:
                    // string.Empty rather than null, so callers can use the result as text without
                    // a null check. A zero-length result is what marks an unrecognised name.
                    result = string.Empty;
                    break;
            }

            // The single exit point. Every path has set result by this line, either from one
            // OfficeStrings property or from the default branch.
            return result;
        }
    }
}
