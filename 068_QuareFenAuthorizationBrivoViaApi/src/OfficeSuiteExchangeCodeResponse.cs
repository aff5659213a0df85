/*
 * Wraps a callback's query string, taking the "xchange" and "account" values; either property is
 * null when its key is absent.
 */
using System.Collections.Specialized;

namespace QuareFen.Authorization.BrivoViaApi
{
    public class OfficeSuiteExchangeCodeResponse
    {
        public OfficeSuiteExchangeCodeResponse(NameValueCollection queryString)
        {
            ExchangeCode = queryString["xchange"];
            Account = queryString["account"];
        }

        public string ExchangeCode { get; private set; }
        public string Account { get; private set; }
    }
}
