/*
 * Reads the code value out of a redirect query dictionary by wrapping it in the library's
 * AuthorizationCodeResponseUrl. The dictionary is kept as given and parsed again on each GetCode
 * call.
 */
using System.Collections.Generic;
using Google.Apis.Auth.OAuth2.Responses;

namespace QuareFen.Authorization.Responses
{
    public class AuthorizationCodeResponseExtractor
    {
        private IDictionary<string, string> query;

        public AuthorizationCodeResponseExtractor(IDictionary<string, string> query)
        {
            this.query = query;
        }

        public string GetCode()
        {
            var redirectResponse = new AuthorizationCodeResponseUrl(query);

            return redirectResponse.Code;
        }
    }
}
