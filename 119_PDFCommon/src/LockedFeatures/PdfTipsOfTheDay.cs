/*
 * Supplies the tip-of-the-day entries for the PDF locked features. It builds a table that maps
 * numbers 1 to 9 to factories of TipOfTheDayViewModel. Each factory asks the injected
 * IRelatedFeatures for the related features of its own feature key. A factory does this only when
 * it is invoked, not when the table is built.
 */
using System;
using System.Collections.Generic;
using MiraLor.Controls.Dialogs.TipOfTheDay;
using MiraLor.LockedFeatures;

namespace PDFCommon.LockedFeatures
{
    public class PdfTipsOfTheDay : TipsOfTheDaysBase
    {
        /// <summary>
        /// Used only inside the tip factories, so it must be non-null for the whole life of the
        /// object.
        /// </summary>
        private readonly IRelatedFeatures relatedFeatures;

        public PdfTipsOfTheDay(IRelatedFeatures relatedFeatures)
        {
            // Rejects null at construction, so a missing dependency fails here rather than later
            // inside a tip factory.
            this.relatedFeatures = relatedFeatures ?? throw new ArgumentNullException(nameof(relatedFeatures));
        }

        /// <summary>
        /// Each read of this property builds a new dictionary, so changing the returned table
        /// affects only that one copy.
        /// </summary>
        public override Dictionary<int, Func<TipOfTheDayViewModel>> Tips
        {
            get
            {
                // In every entry, the fourth argument is the same key that is passed to
                // GetRelatedFeatures. Entries 1 and 7 share their first three strings but use the
                // keys "Edit Text" and "Edit Image", so they stay separate tips.
                return new Dictionary<int, Func<TipOfTheDayViewModel>>
                {
                    { 1, () => new TipOfTheDayViewModel("PDFEditTextImages",
                        "EditTextAndImagesPremiumFeatureDialogTitle",
                        "EditTextAndImagesTipOfTheDay",
                        "Edit Text", relatedFeatures.GetRelatedFeatures("Edit Text")) },

                    { 2, () => new TipOfTheDayViewModel("PDFEditPages",
                        "EditPagesPremiumFeatureDialogTitle",
                        "EditPagesTipOfTheDay",
                        "Edit Pages", relatedFeatures.GetRelatedFeatures("Edit Pages")) },

                    {3, () => new TipOfTheDayViewModel("DriveStorage",
                        "DriveStorageFeatureDialogTitle",
                        "DriveStorageTipOfTheDay",
                        "TelreZo", relatedFeatures.GetRelatedFeatures("TelreZo"))},

                    {4, () => new TipOfTheDayViewModel("PDFConvertDocument",
                        "ConvertPdfPremiumFeatureDialogTitle",
                        "PdfConvertDocumentTipOfTheDay",
                        "Export To Format",  relatedFeatures.GetRelatedFeatures("Export To Format"))},

                    {5, () => new TipOfTheDayViewModel("PDFOnlinePicture",
                        "InsertOnlinePicturePremiumFeatureDialogTitle",
                        "InsertOnlinePictureTipOfTheDay",
                        "Insert Online Picture", relatedFeatures.GetRelatedFeatures("Insert Online Picture"))},

                    {6, () => new TipOfTheDayViewModel("PDFProtect",
                        "ProtectDocumentPremiumFeatureDialogTitle",
                        "PdfProtectDocumentTipOfTheDay",
                        "Protect Document", relatedFeatures.GetRelatedFeatures("Protect Document"))},

                    {7, () => new TipOfTheDayViewModel("PDFEditTextImages",
                        "EditTextAndImagesPremiumFeatureDialogTitle",
                        "EditTextAndImagesTipOfTheDay",
                        "Edit Image", relatedFeatures.GetRelatedFeatures("Edit Image")) },

                        {8, () => new TipOfTheDayViewModel("PDFInsertBookmark",
                        "UseBookmarksPremiumFeatureDialogTitle",
                        "InsertBookmarkTipOfTheDay",
                        "Bookmarks", relatedFeatures.GetRelatedFeatures("Bookmarks"))},

                    {9, () => new TipOfTheDayViewModel("PDFDigitalSignatures",
                        "DigitalSignaturePremiumFeatureDialogTitle",
                        "DigitalSignaturesTipOfTheDay",
                        "Sign Document", relatedFeatures.GetRelatedFeatures("Sign Document"))},
                };
            }
        }
    }
}
