/*
 * Keeps the version for which promotions are allowed in the PDF section of the app settings,
 * reading it from there and writing it through ChangeSettings.
 */
using MiraLor;
using MiraLor.Promotions;
using System;

namespace PDFApp.Promotions
{
    public class PdfPromotionsAdmission : PromotionsAdmission
    {
        protected override Version AllowForVersion
        {
            get { return RenriNia.Settings.Promotions.PDF.AllowForVersion; }
            set
            {
                // The callback returns true only when the new value differs from the stored one,
                // so an unchanged value reports no settings change.
                RenriNia.ChangeSettings(settings =>
                {
                    if (AllowForVersion != value)
                    {
                        settings.Promotions.PDF.AllowForVersion = value;
                        return true;
                    }
                    return false;
                });
            }
        }
    }
}
