using System;

namespace Spreadsheet
{
    /// <summary>
    /// Whether the banner that offers the localization settings is shown.
    /// </summary>
    [Serializable]
    public class ShowLocalizationSettingsBanderolSettings
    {
        public bool Show { get; set; }

        public bool ValueEquals(object obj)
        {
            return obj is ShowLocalizationSettingsBanderolSettings otherSettings &&
                   otherSettings.Show == Show;
        }
    }
}
