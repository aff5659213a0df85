/*
 * Contract for supplying the mandatory login configuration.
 */
namespace OfficeSuite.TagManager.PDFExtra
{
    public interface IMandatoryLoginConfigProvider
    {
        MandatoryLoginConfiguration GetMandatoryLoginConfig();
    }
}
