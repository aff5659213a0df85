using System;

namespace Spreadsheet.EventSources
{
    /// <summary>
    /// Carries an engine point, used for the scroll offset.
    /// </summary>
    class PointEventArgs:EventArgs
    {
        internal ExcelLibInterop.Point Value;

        internal PointEventArgs(ExcelLibInterop.Point val)
        {
            Value = val;
        }
    }
}
