/*
 * Abstracts where the PayPro configuration comes from, behind one getter.
 */
namespace OfficeSuite.TagManager.PDFExtra
{
    public interface IPayProConfigProvider
    {
        PayProConfiguration GetPayProConfig();
    }
}
