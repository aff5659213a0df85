/*
 * Contract for components that can carry out a select-all operation.
 */
namespace OfficeSuite.Mail.Cef.Interfaces
{
    public interface ISupportSelectAll
    {
        void ExecuteSelectAll();
    }
}
