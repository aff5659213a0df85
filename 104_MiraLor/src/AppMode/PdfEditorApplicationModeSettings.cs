/*
 * Reads the PDF editor's one-off purchase flag and edition from RenriNia.Settings.PdfExtra.OneOff
 * through dynamic access, so missing members fail only at runtime.
 */
using MiraLor.Controls.EditorSettings;

namespace MiraLor.AppMode
{
    public class PdfEditorApplicationModeSettings : ApplicationModeSettings
    {
        public override bool IsOneOff => (bool)((dynamic)RenriNia.Settings).PdfExtra.OneOff.IsOneOff;

        public override string OneOffEdition =>
            ((dynamic) RenriNia.Settings).PdfExtra.OneOff.Edition;
    }
}
