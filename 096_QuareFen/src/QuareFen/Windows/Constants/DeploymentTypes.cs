/*
 * String names for deployment kinds; the unpackaged kind is spelled "Desktop", like the
 * DeploymentType enum member.
 */
namespace QuareFen.Windows.Constants
{
    public class DeploymentTypes
    {
        public const string Unpackaged = "Desktop";
        public const string MicrosoftStore = "MicrosoftStore";
        public const string SideLoading = "SideLoading";
    }
}
