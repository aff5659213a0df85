/*
 * Builds a ProcessIdentification whose family name is the package family name when the app runs
 * packaged, or the fixed "Non-Packaged" otherwise.
 */
namespace QuareFen.Windows.Diagnostics
{
    public static class ProcessIdentificationFactory
    {
        public static ProcessIdentification CreateProcessIdentification(
            ProcessType productType)
        {
            var productFamilyName = string.Empty;

            if (DeploymentTypeDetector.DeploymentType.IsPackage())
            {
                productFamilyName = MSPackage.Current.Id.FamilyName;
            }
            else
            {
                // This value is not blank, so it passes the whitespace check in
                // ProcessRegistryFactory.
                productFamilyName = "Non-Packaged";
            }

            return new ProcessIdentification(productType, productFamilyName);
        }
    }
}
