/*
 * Extends the inherited banner ordering so that the extend-license banner ranks after every entry
 * already registered.
 */
using MiraLor.Banderols.UI.UpdateBanderol;
using PDFEditorApps.Banderols.ExtendLicenseBanderol;

namespace PDFEditorApp.Banderols
{
    public class PdfExtraBanderolNameComparer : BanderolNameComparer
    {
        static PdfExtraBanderolNameComparer()
        {
            int order = banderolsOrder.Count;
            // With five entries already present, order becomes 6.
            banderolsOrder.Add(typeof(PdfExtraExtendLicenseBanderolViewModel), ++order);
        }
    }
}
