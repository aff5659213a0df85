/*
 * Contract for components that can carry out a print operation.
 */
namespace OfficeSuite.Mail.Cef
{
    public interface ISupportPrint
    {
        void ExecutePrint();
    }
}
