/*
 * Exposes the last used scanner's device ID as a property that reads and writes the shared
 * SettingsHelper value.
 */
using QuareFen.Configuration;
using PDFCommon.Utils;

namespace PDFEditorApp.WIAScanners
{
    public class WIASettings
    {
        public string LastUsedScanner
        {
            get { return SettingsHelper.LastUsedScanner; }
            set { SettingsHelper.LastUsedScanner = value; }
        }
    }
}
