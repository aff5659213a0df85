/*
 * Holds the UET analytics settings for two apps, each in a production and a test variant, as
 * ready-made static instances so callers pick one by field name instead of building it.
 */
using QuareFen.UetAnalytics;

namespace MiraLor.WindowsStore.Uet
{
    public static class UetProductConfigurations
    {
        private const string RegistryKeySuffix = ".Uet";

        public static readonly UetProductConfiguration DraraTor = new(
            appId: "DRARATOR_APP_ID",
            registryKey: "QuareFen.DraraTor.Uet",
            storeId: "DRARATOR_STORE_ID",
            appName: "DraraTor");

        /// <summary>
        /// Shares the production entry's appName but has its own registry key and ids, keeping test
        /// data separate from production.
        /// </summary>
        public static readonly UetProductConfiguration DraraTorTest = new(
            appId: "DRARATOR_TEST_APP_ID",
            registryKey: "QuareFen.OfficeSuiteFreeTest.Uet",
            storeId: "DRARATOR_TEST_STORE_ID",
            appName: "DraraTor");

        public static readonly UetProductConfiguration GalleTra = new(
            appId: "GALLETRA_APP_ID",
            registryKey: "QuareFen.GalleTra.Uet",
            storeId: "GALLETRA_STORE_ID",
            appName: "GalleTra");

        /// <summary>
        /// Like DraraTorTest, only the appName matches the production entry.
        /// </summary>
        public static readonly UetProductConfiguration GalleTraTest = new(
            appId: "GALLETRA_TEST_APP_ID",
            registryKey: "QuareFen.PdfExtraTest.Uet",
            storeId: "GALLETRA_TEST_STORE_ID",
            appName: "GalleTra");
    }
}
