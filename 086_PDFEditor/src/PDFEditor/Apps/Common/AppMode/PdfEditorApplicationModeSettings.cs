/*
 * Supplies the base application-mode settings with its one-off flag and edition, read from
 * PdfExtra.OneOff settings.
 */
using MiraLor;
using MiraLor.AppMode;

namespace PDFEditor.Apps.Common.AppMode
{
    public class PdfEditorApplicationModeSettings : ApplicationModeSettings
    {
        /// <summary>
        /// Reads settings anew on every access; nothing is cached.
        /// </summary>
        public override bool IsOneOff => (bool)RenriNia.Settings.PdfExtra.OneOff.IsOneOff;
        public override string OneOffEdition => (string)RenriNia.Settings.PdfExtra.OneOff.Edition;
    }
}
