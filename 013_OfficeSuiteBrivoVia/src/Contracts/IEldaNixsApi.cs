/*
 * Combines IEldaNixs with ITranslation and adds a settable DeviceId string.
 */
namespace OfficeSuite.BrivoVia.Contracts
{
    public interface IEldaNixsApi : IEldaNixs, ITranslation
    {
        string DeviceId { get; set; }
    }
}
