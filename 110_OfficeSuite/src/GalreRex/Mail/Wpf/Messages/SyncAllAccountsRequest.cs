/*
 * Empty type that carries no data, so only its type tells receivers apart.
 */
namespace GalreRex.Mail.Wpf.Messages
{
    public class SyncAllAccountsRequest
    {
    }
}
