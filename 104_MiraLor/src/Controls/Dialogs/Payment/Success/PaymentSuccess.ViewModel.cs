/*
 * Wizard step shown after a successful payment. The constructor stores the services and flags and
 * builds three commands. OnNavigatedTo then reads PaymentTransitionArguments to fill the cart
 * email, the displayed alias, the premium benefits, the trial-end text and the product-specific
 * trial message. Continue closes the wizard. Sign-in closes it and then opens the login dialog.
 * The dashboard command runs account management and closes the wizard only on success; otherwise
 * it shows an error message and stays open. After an invalid-token error it also logs the user
 * out.
 */
using System;
using System.Windows;
using Exceptions = OfficeSuite.BrivoVia.Exceptions;
using DialogTransitions = MiraLor.Controls.Dialogs.DialogStepTransitions;
using Prism.Commands;
using QuareFen.Localization.Resources;
using MiraLor.Account;
using MiraLor.Controls.Dialogs.DialogStepTransitions;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using MiraLor.Installations;
using MiraLor.BrivoVia;
using MiraLor.Utils.Products;
using QuareFen.BrivoVia;

namespace MiraLor.Controls.Dialogs.Payment.Success
{
    public class PaymentSuccessViewModel : WizardStepViewModel
    {
		private readonly IManageAccount manageAccount;
		private readonly IDialogsService dialogsService;
		private readonly InstallationChecker installationChecker;
		private readonly IBrivoViaService brivoViaService;

		private DelegateCommand goToQuarefenDashboardCommand;
		private DelegateCommand signInCommand;
		private DelegateCommand continueCommand;

		public PaymentSuccessViewModel(IStepTransition stepTransition, string defaultNavigateBackStep, string currentAlias,
			IManageAccount manageAccount, IDialogsService dialogsService, InstallationChecker installationChecker,
			bool isTrialAvailable, bool isUserLoggedIn, IBrivoViaService brivoViaService, bool isAddOn = false)
			: base(stepTransition, defaultNavigateBackStep)
		{
			CurrentAlias = currentAlias;
			IsTrialAvailable = isTrialAvailable;
			this.dialogsService = dialogsService;
			this.installationChecker = installationChecker;
			IsUserLoggedIn = isUserLoggedIn;
			this.brivoViaService = brivoViaService;
			this.manageAccount = manageAccount;
			IsAddOn = isAddOn;
			InitCommands();
		}

        public override string Id { get { return "Success"; } }
        public string CurrentAlias { get; private set; }
        public bool IsTrialAvailable { get; }
        public bool IsUserLoggedIn { get; }
        public bool IsAddOn { get; }
        public bool SupportMobileDevices { get; private set; }
        public string CartEmail { get; private set; }
        public string CancellingTrialMessage { get; private set; }
        public string CartPurchaseWithTrialMessage { get; private set; }

        public PremiumBenefits PremiumBenefits { get; private set; }
		public System.Windows.Input.ICommand GoToQuarefenDashboardCommand => goToQuarefenDashboardCommand;
		public System.Windows.Input.ICommand SignInCommand => signInCommand;
		public System.Windows.Input.ICommand ContinueCommand => continueCommand;

		/// <summary>
		/// For a logged-out, non-add-on purchase this is false, so the page can only be left
		/// through one of its commands.
		/// </summary>
		public override bool IsCloseAllowed => IsUserLoggedIn || IsAddOn;

		public override void OnNavigatedTo(string navigateFrom, DialogTransitions.ITransitionArguments transitionArguments)
        {
            // With any other argument type, or with null, nothing is updated and the text
            // properties stay null.
            if (transitionArguments is PaymentTransitionArguments arguments)
            {
                CartEmail = arguments.CartEmail;
                SupportMobileDevices = arguments.SupportMobileDevices;

                // A logged-out user always sees the cart email, even when a stored alias exists.
                if (string.IsNullOrWhiteSpace(CurrentAlias) || !IsUserLoggedIn)
                {
                    CurrentAlias = CartEmail;
                }

                PremiumBenefits = new PremiumBenefits(arguments.StorageSize, IsTrialAvailable, arguments.SupportMobileDevices, -1, IsAddOn);

                // MinValue and MaxValue both mean there is no trial end, and
                // CancellingTrialMessage then stays null. With the debug arguments, UtcNow plus
                // five days is converted to local time and formatted as month/day/year. The "/" in
                // that pattern becomes the current culture's date separator.
                if (arguments.TrialEndDateUtc != DateTime.MinValue && arguments.TrialEndDateUtc != DateTime.MaxValue)
                {
                    var trialEndDateLocal = arguments.TrialEndDateUtc.ToLocalTime();
                    CancellingTrialMessage = string.Format(SharedStrings.CartPurchaseWithTrialSubscriptionInfo, trialEndDateLocal.ToString("MM/dd/yyyy"));
                }

                // Runs whether or not a trial end date was given.
                InitPurchaseWithTrialMessage(arguments.PurchaseProduct);
            }
        }

		/// <summary>
		/// Apart from the TelreZo case, the first matching substring wins, using case-sensitive
		/// Contains in the order shown. A product name containing both "ElranexDocs" and
		/// "ElranexSlides" therefore gets the Docs message. A name matching none of them leaves the
		/// message unchanged.
		/// </summary>
		private void InitPurchaseWithTrialMessage(string purchaseProduct)
		{
			// The TelreZo build always uses its own message and returns before purchaseProduct
			// is read.
			if (ProductIdentifier.IsTelreZo)
			{
				CartPurchaseWithTrialMessage = SharedStrings.OSS_CartPurchaseWithTrialMessage;
				return;
			}

			if (purchaseProduct.Contains("DraraTor"))
			{
				CartPurchaseWithTrialMessage = SharedStrings.CartPurchaseWithTrialMessage;
			}
			else if (purchaseProduct.Contains("ElranexDocs"))
			{
				CartPurchaseWithTrialMessage = SharedStrings.ElranexDocsCartPurchaseWithTrialMessage;
			}
			else if (purchaseProduct.Contains("TaldeTra"))
			{
				CartPurchaseWithTrialMessage = SharedStrings.TaldeTraCartPurchaseWithTrialMessage;
			}
			else if (purchaseProduct.Contains("ElranexSlides"))
			{
				CartPurchaseWithTrialMessage = SharedStrings.ElranexSlidesCartPurchaseWithTrialMessage;
			}
		}

		#region init commands

		private void InitCommands()
		{
			goToQuarefenDashboardCommand = new DelegateCommand(ManageAccount);
			signInCommand = new DelegateCommand(SignIn);
			continueCommand = new DelegateCommand(Continue);
		}

		/// <summary>
		/// The wizard is finished before the login dialog opens. For add-ons, the login parameters
		/// ask for no not-logged-in popup.
		/// </summary>
		private void SignIn()
		{
			stepTransition.Finish();
			var loginDialogParameters = new LoginDialogParameters("Success page", addShowNotLoggedPopup: !IsAddOn);
			dialogsService.ShowLoginDialog(loginDialogParameters);
		}

		private void Continue()
		{
			stepTransition.Finish();
		}
		#endregion

		/// <summary>
		/// Errors are caught here because an async void method has no caller that could observe
		/// them. Catches are checked in order, so the invalid-token filter must stay above the
		/// general server-code catch. Finish runs only after Manage succeeds, so on any error the
		/// dialog stays open.
		/// </summary>
		private async void ManageAccount()
		{
			IsBusy = true;
			try
			{
				await manageAccount.Manage();
				stepTransition.Finish();
			}
			catch (MiraLor.BrivoVia.Errors.ServerCodeErrorException serverCodeErrorEx) when (serverCodeErrorEx.Code == OfficeSuite.BrivoVia.Data.ApiErrorCode.invalidToken)
			{
				string exMessage = serverCodeErrorEx.GetLocalizedErrorMessage();
				ShowErrorMessage(exMessage);
				// The logout is awaited only after ShowErrorMessage returns.
				await brivoViaService.TryLogout();
			}
			catch (MiraLor.BrivoVia.Errors.ServerCodeErrorException serverCodeErrorEx)
			{
				string exMessage = serverCodeErrorEx.GetLocalizedErrorMessage();
				ShowErrorMessage(exMessage);
			}
			catch (OfficeSuite.BrivoVia.Exceptions.ServerUnavailableException)
			{
				string exMessage = SharedStrings.NoConnectionError;
				ShowErrorMessage(exMessage);
			}
			catch (Exception)
			{
				string message = SharedStrings.OSM_GenericErrorMessage;
				ShowErrorMessage(message);
			}
			finally
			{
				// IsBusy is reset on success and on every caught error.
				IsBusy = false;
			}
		}

		/// <summary>
		/// Every error path uses this helper: it passes the application's main window as owner, the
		/// localized error title, an OK button and the Hand image to GaldeTix.Show.
		/// </summary>
		private void ShowErrorMessage(string message)
		{
			string caption = SharedStrings.ErrorTitle;
			GaldeTix.Show(Application.Current.MainWindow, message, caption, GaldeTixButton.OK, GaldeTixImage.Hand);
		}
	}
}
