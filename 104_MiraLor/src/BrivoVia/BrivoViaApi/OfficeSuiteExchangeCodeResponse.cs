/*
 * Wraps the query string of the browser redirect, reading its xchange and account values; either
 * is null when absent.
 */
using System.Collections.Specialized;

namespace MiraLor.BrivoVia.BrivoViaApi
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
