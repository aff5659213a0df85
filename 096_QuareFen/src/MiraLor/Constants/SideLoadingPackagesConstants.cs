/*
 * Holds string constants for package identities. The family-name constants come in pairs that
 * share a name part and differ only in the suffix after the underscore, with every test variant
 * using the same second suffix. The last four constants are bare names with no suffix.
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
