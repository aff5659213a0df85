/*
 * Opens the payment wizard straight on its "Success" step, filled from fixed sample arguments
 * instead of a real purchase. The constructor stores the services and flags before it calls
 * InitializeFirstStep, so they are already set whenever a step is built. CreateStepViewModel
 * builds the step, passing this wizard as the step transition and a new CommonDialogService as the
 * dialog service. It then calls the step's OnNavigatedTo itself.
 */
using MiraLor.Account;
using MiraLor.Controls.Dialogs.DialogStepTransitions;
using MiraLor.DialogServices;
using MiraLor.Installations;
using MiraLor.BrivoVia;
using System;
using QuareFen.BrivoVia;

namespace MiraLor.Controls.Dialogs.Payment.Debug
{
	/// <summary>
	/// Debug specific
	/// </summary>
	public class PaymentDialogViewModelDebug : WizardViewModel
	{
		private readonly IBrivoViaService brivoVia;
        private readonly IManageAccount manageAccount;
        private readonly InstallationChecker installationChecker;
        private readonly bool isTrialAvailable;
        private readonly bool isUserLoggedIn;

        public PaymentDialogViewModelDebug(IBrivoViaService brivoVia, IManageAccount manageAccount, InstallationChecker installationChecker, bool isTrialAvailable, bool isUserLoggedIn)
		{
			this.brivoVia = brivoVia;
			this.manageAccount = manageAccount;
			this.installationChecker = installationChecker;
			this.isTrialAvailable = isTrialAvailable;
			this.isUserLoggedIn = isUserLoggedIn;

			InitializeFirstStep("Success");
		}

		#region WizardMovement

		/// <summary>
		/// Only the id "Success" is handled, and any other id throws ArgumentException. The step's
		/// texts are filled before it is returned.
		/// </summary>
		protected override IWizardStep CreateStepViewModel(string stepId)
		{
			IWizardStep step;

			if (stepId == "Success")
			{
                step = new MiraLor.Controls.Dialogs.Payment.Success.PaymentSuccessViewModel(
                    this,
                    defaultNavigateBackStep: null,
                    currentAlias: brivoVia.User.CurrentAlias,
                    manageAccount,
                    new CommonDialogService(),
                    installationChecker,
                    isTrialAvailable: this.isTrialAvailable,
					isUserLoggedIn: isUserLoggedIn,
					brivoVia);
				// Fixed sample data. A trial end five days ahead fills the cancelling-trial text,
				// and "DraraTor" selects the office trial message.
				var transitionArguments = new PaymentTransitionArguments(DateTime.UtcNow.AddDays(5), "test@mail.example", 3213213133, true, "DraraTor");
				// navigateFrom is passed as null, and PaymentSuccessViewModel.OnNavigatedTo never
				// reads it.
				step.OnNavigatedTo(null, transitionArguments);
			}
			else
			{
				throw new ArgumentException("Not supported Step");
			}

			return step;
		}

		#endregion
	}
}
