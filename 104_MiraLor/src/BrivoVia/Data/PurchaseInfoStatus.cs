/*
 * Purchase check result: yes, no, expired or tooManyDevices, numbered 0 to 3.
 */
namespace OfficeSuite.BrivoVia.Data
{
    public enum PurchaseInfoStatus
    {
        yes = 0,
        no = 1,
        expired = 2,
        tooManyDevices = 3,
    }
}
