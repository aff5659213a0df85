/*
 * Holds fixed package identifiers: three pairs of package family names, each a production and a
 * test variant that share the text before the underscore and differ only after it, plus four plain
 * package names.
 */
namespace MiraLor.Constants
{
    public class SideLoadingPackagesConstants
    {
        public const string OfficeSuitePackageFamilyName = "QuareFen.DraraTor_bvgb55c3tfatp";
        public const string OfficeSuiteTestPackageFamilyName = "QuareFen.DraraTor_87zyngj3ancnj";

        public const string PdfExtraPackageFamilyName = "QuareFen.GalleTra_bvgb55c3tfatp";
        public const string PdfExtraTestPackageFamilyName = "QuareFen.GalleTra_87zyngj3ancnj";

        public const string TelreZoPackageFamilyName = "QuareFen.TelreZoSync_bvgb55c3tfatp";
        public const string TelreZoTestPackageFamilyName = "QuareFen.TelreZoSync_87zyngj3ancnj";

        public const string DraraTorPackageName = "QuareFen.DraraTor";
        public const string ElranexDocsPackageName = "DraraTor.Documents";
        public const string TaldeTraPackageName = "DraraTor.Sheets";
        public const string ElranexSlidesPackageName = "DraraTor.Slides";
    }
}
