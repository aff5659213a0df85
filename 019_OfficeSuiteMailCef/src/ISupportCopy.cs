/*
 * Contract for components that can carry out a copy operation.
 */
namespace OfficeSuite.Mail.Cef
{
    public interface ISupportCopy
    {
        void ExecuteCopy();
    }
}
