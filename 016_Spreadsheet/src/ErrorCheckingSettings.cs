/*
 * Serializable pair of error-checking flags, both true by default, which Kinds turns into an
 * ErrorCheckKindNET bitmask; ValueEquals compares both flags against another instance.
 */
using ExcelLibInterop;
using System;

namespace Spreadsheet
{
    [Serializable]
    public class ErrorCheckingSettings
    {
        public bool BackgroundChecking { get; set; } = true;

        public bool NumberAsText { get; set; } = true;

        public bool ValueEquals(object obj)
        {
            return obj is ErrorCheckingSettings otherSetting &&
                   otherSetting.BackgroundChecking == BackgroundChecking &&
                   otherSetting.NumberAsText == NumberAsText;
        }

        /// <summary>
        /// Returns 0 (no kinds) when BackgroundChecking is off; otherwise seven flags, minus
        /// NUMBERSASTEXT when NumberAsText is off, so true/false yields the other six.
        /// </summary>
        public ErrorCheckKindNET Kinds()
        {
            if (!BackgroundChecking)
            {
                return 0;
            }

            var kinds = ErrorCheckKindNET.EMPTYCELLREFERENCES |
                        ErrorCheckKindNET.NUMBERSASTEXT |
                        ErrorCheckKindNET.OMITTEDCELLS |
                        ErrorCheckKindNET.INCONSISTENTRANGEFORMULA |
                        ErrorCheckKindNET.INCONSISTENTVALUE |
                        ErrorCheckKindNET.UNINITIALIZEDNAME |
                        ErrorCheckKindNET.EVALERROR;
            if (!NumberAsText)
            {
                // AND with the complement clears only that one bit and leaves the other six set.
                kinds &= ~ErrorCheckKindNET.NUMBERSASTEXT;
            }

            return kinds;
        }
    }
}
