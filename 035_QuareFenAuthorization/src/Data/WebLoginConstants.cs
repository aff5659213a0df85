/*
 * Holds the fixed redirect URL used when building the Facebook login URL.
 */
namespace QuareFen.Authorization.Data
{
    public static class WebLoginConstants
    {
        public const string FacebookRedirectUrl = "https://www.vendor.example/connect/login_success.html";
    }
}
