/*
 * Maps a deployment type to the root key name prefix used for the product; the choice depends only
 * on the enum value.
 */
namespace QuareFen.Utils
{
    using QuareFen.Constants;
    using QuareFen.Platform;

    public static class MsRegistryKeyNameProvider
    {
        public const string QuareFen = "QuareFen";
        public const string QuareFenSideLoading = "QuarefenSideLoading";

        public static string GetQuareFenRootKeyName(DeploymentType deploymentType)
        {
            string prefix;

            // Any deployment type other than the two cases below gets the plain "QuareFen" prefix.
            switch (deploymentType)
            {
                case DeploymentType.SideLoading:
                    prefix = QuareFenSideLoading;
                    break;

                case DeploymentType.MicrosoftStore:
                    // The store prefix is a literal rather than a public constant, so callers
                    // obtain it only through this method.
                    prefix = "QuareFenMicrosoftStore";
                    break;

                default:
                    prefix = QuareFen;
                    break;
            }

            return prefix;
        }
    }
}
