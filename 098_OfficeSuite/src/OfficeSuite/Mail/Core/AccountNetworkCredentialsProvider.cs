/*
 * Builds the username, password and authentication-required flag that a mail connection uses in
 * one direction. The username always comes from the stored account credentials. The password is
 * the stored password, or the OAuth access token whenever the token provider returns a non-empty
 * one. The authentication flag comes from the account settings. Missing values are only logged,
 * and the credential is still built with them.
 */
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using System;

namespace OfficeSuite.Mail.Core
{
    class AccountNetworkCredentialsProvider : IAccountNetworkCredentialsProvider
    {
        private readonly ILogger logger;
        private readonly IAccountCredentials accountCredentials;
        private readonly IOAuthAccessTokenProvider oAuthAccessTokenProvider;
        private readonly IAccountSettingsService accountSettingsService;

        public AccountNetworkCredentialsProvider(ILogger logger, IAccountCredentials accountCredentials, IOAuthAccessTokenProvider oAuthAccessTokenProvider, IAccountSettingsService accountSettingsService)
        {
            this.logger = logger;
            this.accountCredentials = accountCredentials;
            this.oAuthAccessTokenProvider = oAuthAccessTokenProvider;
            this.accountSettingsService = accountSettingsService;
        }

        /// <summary>
        /// Asks the token provider for a token on every read, so one GetNetworkCredentials call
        /// fetches the token twice for a password account and three times for an OAuth account.
        /// </summary>
        public bool IsOauth => !String.IsNullOrEmpty(oAuthAccessTokenProvider.GetAccessToken());

        public MailNetworkCredential GetNetworkCredentials(MailConnectionDirection direction)
        {
            logger.Log(LogType.Info, $"AccountNetworkCredentialsProvider: getting {direction} credentials...");

            // Any direction other than Incoming gets the outgoing username, and the same choice is
            // made for the password and the authentication flag.
            var userName = direction == MailConnectionDirection.Incoming
                ? accountCredentials.IncomingUsername
                : accountCredentials.OutgoingUsername;
            string password;

            if (!IsOauth)
            {
                password = direction == MailConnectionDirection.Incoming
                    ? accountCredentials.IncomingPassword
                    : accountCredentials.OutgoingPassword;
            }
            else
            {
                // With OAuth the token goes in the password slot; the username still comes from
                // the stored credentials.
                password = oAuthAccessTokenProvider.GetAccessToken();
            }

            var requiresAuthentication = direction == MailConnectionDirection.Incoming
                    ? accountSettingsService.GetValue<bool>(MailAccountSettingsDefinitions.IncomingRequiresAuthentication)
                    : accountSettingsService.GetValue<bool>(MailAccountSettingsDefinitions.OutgoingRequiresAuthentication);

            logger.Log(LogType.Info, $"AccountNetworkCredentialsProvider: isOauth is {IsOauth}");

            // Empty values are not rejected; an empty username or password still reaches the
            // returned credential.
            if (string.IsNullOrEmpty(userName))
            {
                logger.Log(LogType.Info, $"AccountNetworkCredentialsProvider: userName is NULL");
            }

            if (string.IsNullOrEmpty(password))
            {
                logger.Log(LogType.Info, $"AccountNetworkCredentialsProvider: password is NULL");
            }

            return new MailNetworkCredential(userName, password, requiresAuthentication);
        }
    }
}
