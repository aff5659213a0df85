/*
 * Maps a store app id to the product names used by the migration dialogs. One method gives a
 * display pair of old and new names, and the other gives the name of the old product to clean up.
 * Both know the same three app ids and throw ArgumentException for any other, so a welcome view
 * model built for an unknown app fails in its constructor.
 */
using System;
using QuareFen.Constants.AppInfo;

namespace MiraLor.Controls.Dialogs.MsiToMsixMigration
{
    internal class ProductMigrationInfoProvider
    {
        /// <summary>
        /// Returns the old desktop name first and the new store name second. TelreZo keeps the
        /// same name in both.
        /// </summary>
        public (string oldProduct, string newProduct) GetDisplayProductNamePair(string appId)
        {
            switch (appId)
            {
                case "com.quarefen.windows.appx.drarator":
                    return ("OfficeSuite", "DraraTor");

                case "com.quarefen.windows.appx.galletra":
                    return ("PDF Extra", "GalleTra");

                case "com.quarefen.windows.appx.telrezo":
                    return ("TelreZo", "TelreZo");

                default:
                    throw new ArgumentException($"Product {appId} is not supported.");
            }
        }
        /// <summary>
        /// Unlike the display pair, this returns the compact name, e.g. "PDFExtra" rather than "PDF
        /// Extra".
        /// </summary>
        public string GetProductNameToClean(string appId)
        {
            switch (appId)
            {
                case "com.quarefen.windows.appx.drarator":
                    return "OfficeSuite";

                case "com.quarefen.windows.appx.galletra":
                    return "PDFExtra";

                case "com.quarefen.windows.appx.telrezo":
                    return "TelreZo";

                default:
                    throw new ArgumentException($"Product {appId} is not supported.");
            }
        }
    }
}
