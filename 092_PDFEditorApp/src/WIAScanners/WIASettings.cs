using QuareFen.Configuration;
using MiraLor.Configuration;
using PDFCommon.Utils;
using WIA;

namespace PDFEditorApp.WIAScanners
{
    public class WIASettings
    {
        /// <summary>
        /// Passes straight through to the persisted application setting.
        /// </summary>
        public string LastUsedScanner
        {
            get { return SettingsHelper.LastUsedScanner; }
            set { SettingsHelper.LastUsedScanner = value; }
        }
    }
}
