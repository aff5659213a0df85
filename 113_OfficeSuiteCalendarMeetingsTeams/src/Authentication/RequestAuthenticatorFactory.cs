namespace OfficeSuite.Calendar.Meetings.Teams.Authentication
{
    using OfficeSuite.Calendar.Meetings.Teams.Settings;
    using QuareFen.Core.Contracts.Interfaces;

    /// <summary>
    /// Gives the OneAuth authenticator when settings turn it on, and the ADAL one otherwise.
    /// </summary>
    internal sealed class RequestAuthenticatorFactory : IRequestAuthenticatorFactory
    {
        private readonly ILogger logger;
        private readonly IAppSettings appSettings;
        private readonly IActiveDirectoryAuthenticationService adalService;

        public RequestAuthenticatorFactory(ILogger logger, IAppSettings appSettings, IActiveDirectoryAuthenticationService adalService)
        {
            this.logger = logger;
            this.appSettings = appSettings;
            this.adalService = adalService;
        }

        public IAuthenticator GetRequestAuthenticator(AudienceUrlType audienceUrlType)
        {
            if (appSettings.EnableOneAuthRequestAuthenticator)
            {
                return new OneAuthAuthenticator(logger, appSettings, audienceUrlType);
            }

            return new ActiveDirectoryAuthenticator(adalService, appSettings, new GuidGenerator(), logger, audienceUrlType);
        }
    }
}
