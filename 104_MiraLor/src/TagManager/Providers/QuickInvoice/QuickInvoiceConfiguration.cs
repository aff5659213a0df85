/*
 * Holds an immutable pair of an enabled flag and a URL for the quick-invoice feature; the shared
 * Default is disabled and points at DefaultUrl.
 */
namespace MiraLor.TagManager.Providers.QuickInvoice
{
    public sealed class QuickInvoiceConfiguration
    {
        public const string DefaultUrl = "https://billing.example/";

        public static QuickInvoiceConfiguration Default { get; } = new QuickInvoiceConfiguration(
            isEnabled: false,
            url: DefaultUrl);

        public QuickInvoiceConfiguration(bool isEnabled, string url)
        {
            IsEnabled = isEnabled;
            Url = url;
        }

        public bool IsEnabled { get; }

        public string Url { get; }
    }
}
