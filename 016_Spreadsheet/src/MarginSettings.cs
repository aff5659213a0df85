using System;

namespace Spreadsheet
{
    /// <summary>
    /// The page margins the user last set (left, top, right, bottom, and the header and footer distances).
    /// </summary>
    [Serializable]
    public class MarginSettings
    {
        public double Left { get; set; }

        public double Top { get; set; }

        public double Right { get; set; }

        public double Bottom { get; set; }

        public double Header { get; set; }

        public double Footer { get; set; }

        public bool ValueEquals(object obj)
        {
            return obj is MarginSettings otherMarginSettings &&
                   Math.Abs(otherMarginSettings.Left - Left) < .0001 &&
                   Math.Abs(otherMarginSettings.Top - Top) < .0001 &&
                   Math.Abs(otherMarginSettings.Right - Right) < .0001 &&
                   Math.Abs(otherMarginSettings.Bottom - Bottom) < .0001 &&
                   Math.Abs(otherMarginSettings.Header - Header) < .0001 &&
                   Math.Abs(otherMarginSettings.Footer - Footer) < .0001;
        }
    }
}
