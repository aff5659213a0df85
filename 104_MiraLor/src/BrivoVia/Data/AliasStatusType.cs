/*
 * Alias status: yes, no, or noButCanLogin, fixed at 0 to 2.
 */
namespace OfficeSuite.BrivoVia.Data
{
    public enum AliasStatusType
    {
        yes = 0,
        no = 1,
        noButCanLogin = 2,
    }
}
