/*
 * Provides the Store product and in-app ids through IUwpInAppIdsProvider. The one-off ids are
 * fixed, while the supported in-app ids come from the caller.
 */
using System.Collections.Generic;
using MiraLor;
using MiraLor.WindowsStore.InApps;

namespace PDFEditorApp.WindowsStore
{
    public class PdfExtraStoreInAppIds : IUwpInAppIdsProvider
    {
        private const string PdfExtraOneOffInAppId = "com.example.pdfextra.uwp.home-and-business-2023.99.99.notrial.oneoff-standalone";

        /// <summary>
        /// Read from AppConfiguration once, when the instance is built.
        /// </summary>
        public string OneOffStoreProductId { get; } = AppConfiguration.PdfExtraOneOffStoreProductId;
        public string OneOffInAppId { get; } = PdfExtraOneOffInAppId;

        public PdfExtraStoreInAppIds(IEnumerable<string> supportedInAppIds)
        {
            SupportedInAppIds = supportedInAppIds;
        }

        public IEnumerable<string> SupportedInAppIds { get; }
    }
}
