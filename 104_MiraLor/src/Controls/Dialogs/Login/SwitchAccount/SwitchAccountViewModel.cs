/*
 * A dialog view model for choosing between the current account and a new one. Aliases, the new
 * account id and an exchange code arrive as dialog parameters when the dialog opens. Continue
 * either closes at once or logs out, logs in with the code, and then closes.
 */
using System;
using System.Windows.Input;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.BrivoVia;
using Prism.Commands;

namespace MiraLor.Controls.Dialogs.Login.SwitchAccount
{
	internal class SwitchAccountViewModel : DialogAware
	{
		private readonly IBrivoViaService brivoVia;

		private readonly ILogger logger;

		private string exchangeCode;

		private string newAccountId;

		public string CurrentAccount { get; set; }

		public string NewAccount { get; set; }

		public bool IsCurrentAccountSelected { get; set; }

		public ICommand ContinueCommand { get; }

		public SwitchAccountViewModel(IBrivoViaService brivoVia, ILogger logger)
		{
			// Keeping the current account is the default choice.
			IsCurrentAccountSelected = true;
			ContinueCommand = new DelegateCommand(Continue);
			this.brivoVia = brivoVia;
			this.logger = logger;
		}

		public override void OnDialogOpened(IDialogParameters parameters)
		{
			// Any other parameter type leaves every field unset, so a later switch would pass
			// nulls to the login.
			if (!((object)parameters is DialogServices.Parameters.SwitchAccountDialogParameters switchAccountDialogParameters))
			{
				return;
			}
			CurrentAccount = switchAccountDialogParameters.CurrentAccountAlias;
			NewAccount = switchAccountDialogParameters.NewAccountAlias;
			newAccountId = switchAccountDialogParameters.NewAccountId;
			exchangeCode = switchAccountDialogParameters.ExchangeCode;
		}

		private async void Continue()
		{
			if (IsCurrentAccountSelected)
			{
				RaiseRequestClose(null);
				return;
			}
			try
			{
				// The logout is awaited before the exchange-code login, so the two calls never
				// overlap.
				await brivoVia.TryLogout();
				await brivoVia.LogInWithExchangeCode(exchangeCode, newAccountId);
			}
			catch (Exception value)
			{
				// Failures are only logged; the dialog still closes below.
				logger.LogError("Failed to login with exchange code.", value);
			}
			RaiseRequestClose(null);
		}
	}
}
