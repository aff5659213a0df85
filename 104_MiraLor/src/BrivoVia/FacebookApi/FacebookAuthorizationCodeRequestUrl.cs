/*
 * Facebook authorization URL request: besides the standard fields, each UserDefinedQueryParams
 * pair is appended to the query string by the Google.Apis request-parameter machinery.
 */
using Google.Apis.Auth.OAuth2.Requests;
using Google.Apis.Util;
using System;
using System.Collections.Generic;

namespace MiraLor.BrivoVia.FacebookApi
{
    public class FacebookAuthorizationCodeRequestUrl : AuthorizationCodeRequestUrl
    {
        public FacebookAuthorizationCodeRequestUrl(Uri authorizationServerUrl)
            : base(authorizationServerUrl)
        { }

        [RequestParameter("user_defined_query_params", RequestParameterType.UserDefinedQueries)]
        public IEnumerable<KeyValuePair<string, string>> UserDefinedQueryParams { get; set; }
    }
}
