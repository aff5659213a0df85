/*
 * Adds a settable Lang to IMSEvents; IFileConvert also arrives through IMSEvents.
 */
namespace OfficeSuite.BrivoVia.Contracts
{
    public interface IMelroNix: IMSEvents,IFileConvert
    {
        string Lang { get; set; }
    }
}
