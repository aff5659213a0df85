/*
 * Signs the user in with an exchange code taken from the command line. Execute logs in with the
 * code when no user is logged in. When another account is already signed in and an email was
 * given, it shows a switch-account dialog that carries the alias, email, account and code instead.
 * Any exception is written to the release log and not rethrown.
 */
using System;
using System.Threading.Tasks;

using QuareFen.BrivoVia;
using MiraLor.Controls.Dialogs.Login.Bag;
using QuareFen.Telemetry;

namespace MiraLor.CommandLine.Commands
{
	using QuareFen.Logging;

	using MiraLor.DialogServices;
	using MiraLor.DialogServices.Parameters;
	using MiraLor.Utils;

	public class SignInCommand : IStartupCommand
	{
		private readonly string xchangeCode;

		private readonly string email;

		private readonly bool promptAccountSwitch;

		private readonly string newAccountId;

		private readonly IBrivoViaService brivoViaService;

		public SignInCommand(string account, string xchangeCode, IBrivoViaService brivoViaService)
			: this(account, xchangeCode, string.Empty, brivoViaService)
		{
		}

		public SignInCommand(string account, string xchangeCode, string email, IBrivoViaService brivoViaService)
		{
			newAccountId = account ?? throw new ArgumentNullException(nameof(account));
			this.xchangeCode = xchangeCode ?? throw new ArgumentNullException(nameof(xchangeCode));
			this.email = email;
			// Only a non-blank email turns the prompt on. The three-argument constructor passes an
			// empty string, so it never prompts.
			this.promptAccountSwitch = !string.IsNullOrWhiteSpace(email);
			this.brivoViaService = brivoViaService;
		}

		public async Task Execute()
		{
			try
			{
				User currentUser = brivoViaService.User;

				if (!currentUser.IsLogged)
				{
					await brivoViaService.LogInWithExchangeCode(xchangeCode, newAccountId).ConfigureAwait(false);
				}
				else if (currentUser.Account != newAccountId && promptAccountSwitch)
				{
					// Reached only when the signed-in account differs from the requested one and a
					// prompt was asked for. If the accounts match, or no email was given, Execute
					// does nothing.
					MsTelemetry.Instance.SendMessage("Switch account dialog is displayed.", SeverityLevel.Information, false);

					var switchAccountPromptService = new CommonDialogService();
					var @params = new SwitchAccountDialogParameters(currentUser.CurrentAlias, email, newAccountId, xchangeCode);
					switchAccountPromptService.ShowSwitchAccountDialog(@params);
				}
			}
			catch (Exception ex)
			{
				// The log entry names the requested account and the exception. Failures in the
				// dialog path are caught here as well.
				Log.WriteRelease(nameof(SignInCommand), $"LogInWithExchangeCode failed: {newAccountId} => {ex}");
			}
		}
	}
}
