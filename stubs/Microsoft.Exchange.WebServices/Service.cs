// Stand-in for the Exchange Web Services client: the connection side of ExchangeService (address, credentials, request
// factory, autodiscover) that the suite's connection test and autodiscover call. No server is reached: a request fails
// as an unreachable server does.
using System;
using System.Net;
using System.Net.Security;
using System.Threading;

namespace Microsoft.Exchange.WebServices.Data
{
    public partial class ExchangeService
    {
        public ExchangeService()
        {
        }

        private readonly IEwsHttpWebRequestFactory httpWebRequestFactory;

        public ExchangeService(ExchangeVersion requestedServerVersion, TimeZoneInfo timeZone, IEwsHttpWebRequestFactory httpWebRequestFactory)
        {
            this.httpWebRequestFactory = httpWebRequestFactory;
        }

        public Uri Url { get; set; }
        public ExchangeCredentials Credentials { get; set; }
        public RemoteCertificateValidationCallback ServerCertificateValidationCallback { get; set; }

        /// <summary>Set by the first answer of a server; none answers here.</summary>
        public ExchangeServerInfo ServerInfo { get; private set; }

        public void AutodiscoverUrl(string emailAddress, CancellationToken token)
        {
            throw Unreachable();
        }
    }

    public partial class Folder
    {
        public static Folder Bind(ExchangeService service, WellKnownFolderName name, CancellationToken token)
        {
            throw ExchangeService.Unreachable();
        }
    }

    public class ExchangeServerInfo
    {
        public int MajorVersion { get; set; }
    }

    /// <summary>The credentials of a request: a user name and password, or an OAuth access token.</summary>
    public abstract class ExchangeCredentials
    {
        public static implicit operator ExchangeCredentials(NetworkCredential credentials)
        {
            return new WebCredentials(credentials);
        }
    }

    public sealed class WebCredentials : ExchangeCredentials
    {
        public WebCredentials(NetworkCredential credentials)
        {
            Credentials = credentials;
        }

        public NetworkCredential Credentials { get; }
    }

    public sealed class OAuthCredentials : ExchangeCredentials
    {
        public OAuthCredentials(string token)
        {
            Token = token;
        }

        public string Token { get; }
    }

    public interface IEwsHttpWebRequestFactory
    {
        HttpWebRequest CreateRequest(Uri uri);
    }

    /// <summary>Creates the HTTP requests of a service.</summary>
    public class EwsHttpWebRequestFactory : IEwsHttpWebRequestFactory
    {
        public virtual HttpWebRequest CreateRequest(Uri uri)
        {
            return (HttpWebRequest)WebRequest.Create(uri);
        }
    }
}

namespace Microsoft.Exchange.WebServices.Autodiscover
{
    using System.Collections.Generic;
    using Microsoft.Exchange.WebServices.Data;

    public enum UserSettingName
    {
        UserDisplayName,
    }

    public class GetUserSettingsResponse
    {
        public IDictionary<UserSettingName, object> Settings { get; } = new Dictionary<UserSettingName, object>();
    }

    /// <summary>The autodiscover client of a service.</summary>
    public class AutodiscoverService
    {
        public AutodiscoverService(ExchangeService service)
        {
            Service = service;
        }

        public ExchangeService Service { get; }
        public RemoteCertificateValidationCallback ServerCertificateValidationCallback { get; set; }
        public ExchangeCredentials Credentials { get; set; }

        public GetUserSettingsResponse GetUserSettings(string userSmtpAddress, CancellationToken token, params UserSettingName[] userSettingNames)
        {
            throw ExchangeService.Unreachable();
        }
    }
}
