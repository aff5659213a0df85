/*
 * Contract for reading and writing one account info record.
 */
namespace Synchronizer.Storage.Contracts
{
    public interface IAccountInfoRepository
    {
        AccountInfo Read();
        bool Write(AccountInfo info);
    }
}
