/*
 * Abstraction for supplying the PayPro in-app configuration synchronously.
 */
namespace OfficeSuite.TagManager.PDFExtra;

public interface IPayProInAppsConfigProvider
{
    PayProInAppsConfiguration GetPayProInAppsConfig();
}
