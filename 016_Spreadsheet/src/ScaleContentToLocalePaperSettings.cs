/*
 * Serializable holder for one Enabled flag; ValueEquals matches only another instance of this type
 * with an equal flag.
 */
using System;

namespace Spreadsheet
{
    [Serializable]
    public class ScaleContentToLocalePaperSettings
    {
        public bool Enabled { get; set; }

        public bool ValueEquals(object obj)
        {
            return obj is ScaleContentToLocalePaperSettings otherSetting &&
                   otherSetting.Enabled == Enabled;
        }
    }
}
