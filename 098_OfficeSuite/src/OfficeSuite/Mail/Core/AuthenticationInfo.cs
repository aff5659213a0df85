/*
 * Base class for the authentication details a mail connection needs. Subclasses supply the user
 * name, the password and whether authentication is required. The base class answers the OAuth flag
 * from account settings and passes access-token requests to the injected token source.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.ServiceInterfaces;

namespace OfficeSuite.Mail.Core
{
	public abstract class AuthenticationInfo : IAuthenticationInfo
	{
		private readonly IAccessToken accessTokenSource;
		private readonly IAccountCredentials accountCredentials;
		/// <summary>
		/// The settings lookup runs on the first IsOauth read and is then cached for the life of
		/// the instance, so later changes to the setting are not seen.
		/// </summary>
		private Lazy<bool> isOAuthLazy;

		public AuthenticationInfo(
			IAccountSettingsService accountSettingsService,
			IAccessToken accessTokenSource,
			IAccountCredentials accountCredentials)
		{
			this.accessTokenSource = accessTokenSource;
			this.accountCredentials = accountCredentials;

			this.isOAuthLazy = new Lazy<bool>(() => accountSettingsService.GetValue<bool>(AccountSettingsDefinitions.IsOAuth));
		}

		public bool IsOauth => this.isOAuthLazy.Value;

		public abstract string UserName { get; }

		public abstract string Password { get; }

		public abstract bool RequiresAuthentication { get; }

		public Task<string> GetAccessTokenAsync(CancellationToken cancellationToken)
		{
			return this.accessTokenSource.GetValueAsync(cancellationToken);
		}
	}
}
