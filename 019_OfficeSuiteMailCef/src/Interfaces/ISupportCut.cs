/*
 * Contract for components that can carry out a cut operation.
 */
namespace OfficeSuite.Mail.Cef.Interfaces
{
    public interface ISupportCut
    {
        void ExecuteCut();
    }
}
