/*
 * Holds WebView2's package id, which other code compares by exact ordinal match.
 */
namespace QuareFen.Packages
{
    public class ExternalPackageNames
    {
        public const string WebView2 = "Microsoft.WebView2";
    }
}
