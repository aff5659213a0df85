/*
 * Maps each known LoginType to a fixed analytics label. TryGetAnalyticsString returns true with
 * that label, or false with "UnknownLoginType", so the out string is never null.
 */
namespace OfficeSuite.BrivoVia.Data
{
    internal static class LoginTypeExtensions
    {
        internal static bool TryGetAnalyticsString(this LoginType loginType, out string result)
        {
            var wasSuccess = true;
            switch (loginType)
            {
                case LoginType.email:
                    result = "Email";
                    break;
                case LoginType.phoneNumber:
                    result = "PhoneNumber";
                    break;
                case LoginType.google:
                    result = "Google";
                    break;
                case LoginType.facebook:
                    result = "Facebook";
                    break;
                case LoginType.apple:
                    result = "Apple";
                    break;
                case LoginType.exchangeCode:
                    result = "ExchangeCode";
                    break;
                // Reached for any value outside the six named cases, including numbers cast to
                // LoginType that match no named member.
                default:
                    wasSuccess = false;
                    result = "UnknownLoginType";
                    break;
            }

            return wasSuccess;
        }
    }
}
