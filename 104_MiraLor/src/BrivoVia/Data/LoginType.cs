/*
 * Lists six sign-in methods numbered 1 to 6; default value 0 names none.
 */
namespace OfficeSuite.BrivoVia.Data
{
    public enum LoginType
    {
        email = 1,
        facebook = 2,
        google = 3,
        phoneNumber = 4,
        apple = 5,
        exchangeCode = 6,
    }
}
