using System;
using System.Globalization;
using QuareFen.Localization.Resources;
using MiraLor.Utils.ValueConverters;

namespace MiraLor.Controls.Dialogs.Views
{
    /// <summary>
    /// Builds the "Include &lt;document name&gt;" checkbox label for Send diagnostic logs by filling
    /// the bound document name into the translated label.
    /// </summary>
    public sealed class IssueReportIncludeDocumentConverter : BaseValueConverter
    {
        /// <summary>
        /// Only the document name is supplied, so the translated label must carry a single {0}
        /// placeholder; formatting uses the binding culture, and a null name leaves the placeholder
        /// empty.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter,
                                       CultureInfo culture)
        {
            return string.Format(culture, SharedStrings.IssueReportIncludeCurrentFile, value);
        }
    }
}
