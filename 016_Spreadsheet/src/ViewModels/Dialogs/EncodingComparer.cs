using System;
using System.Collections.Generic;
using System.Text;

namespace Spreadsheet.ViewModels.Dialogs
{
    /// <summary>
    /// Orders the text dialogs' encodings by the name the user sees.
    /// </summary>
    internal class EncodingComparer : IComparer<EncodingInfo>
    {
        public int Compare(EncodingInfo x, EncodingInfo y)
        {
            return string.Compare(x?.DisplayName, y?.DisplayName, StringComparison.CurrentCulture);
        }
    }
}
