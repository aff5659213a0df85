/*
 * Holds the package id the installer compares against to choose the WebView2 fallback.
 */
namespace QuareFen.Windows.Packages;

public class ExternalPackageNames
{
    public const string WebView2 = "Microsoft.WebView2";
}
