/*
 * Callout behavior shown once per user for a given application version. It shows only when the
 * running major and minor version match the targets and the stored state for PopupId is still
 * Unseen. When the popup service reports a graceful close of this callout, the state is saved as
 * Seen, so later checks skip it.
 */
using CommonServiceLocator;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Utils;
using QuareFen.Wpf.Controls.Popups;
using QuareFen.Wpf.Controls.Popups.Helpers;
using QuareFen.Wpf.Controls.Callouts;
using System.Threading.Tasks;
using System.Windows;
using TaskExtensions = TaskExtensions;

namespace QuareFen.Wpf.Controls.Behaviors
{
	public class InfoCalloutBehavior : PendingCalloutBehavior
	{
		protected readonly IPopupSettingsService infoPopupSettingsService;
		protected readonly ILoginDataProvider loginDataProvider;

		/// <summary>
		/// Runs once, on first use of the type, so "InfoCalloutStyle" must already be in the
		/// application resources by then; if it is missing, the default style is null.
		/// </summary>
		static InfoCalloutBehavior()
		{
			var calloutStyle = Application.Current.Resources["InfoCalloutStyle"] as Style;

			CalloutStyleProperty.OverrideMetadata(
				typeof(InfoCalloutBehavior), new PropertyMetadata(calloutStyle));
		}

		/// <summary>
		/// Used when the behavior is created from XAML; every dependency is resolved from the
		/// service locator.
		/// </summary>
		public InfoCalloutBehavior()
			: this(
				ServiceLocator.Current.GetInstance<IPendingPopupService>(), 
				ServiceLocator.Current.GetInstance<IPopupSettingsService>(), 
				ServiceLocator.Current.GetInstance<ILogger>(),
				ServiceLocator.Current.GetInstance<ILoginDataProvider>())
		{
		}

		public InfoCalloutBehavior(
			IPendingPopupService pendingPopupService,
			IPopupSettingsService popupSettingsService,
			ILogger logger,
			ILoginDataProvider loginDataProvider) :
			base(pendingPopupService, logger)
		{
			infoPopupSettingsService = popupSettingsService;
			this.loginDataProvider = loginDataProvider;

			pendingPopupService.PopupClosed += InfoCalloutService_PopupClosed;
		}

		public int TargetMajorVersion { get; set; }

		public int TargetMinorVersion { get; set; }

		public string Title { get; set; }

		public string Text { get; set; }

		public string HelpUrl { get; set; }

		protected override bool CanShowPopup()
		{
			var result = false;

			var version = ApplicationVersion.GetCurrentApplicationVersion();
			// Example: version 5.2.x with targets 5 and 2 passes, while 5.3 or 6.2 does not. Build
			// and revision numbers play no part.
			if (version.Major == TargetMajorVersion &&
				version.Minor == TargetMinorVersion)
			{
				result = true;
			}

			return result;
		}

		protected override Task ShowCallout()
		{
			if (infoPopupSettingsService.ReadPopupState(PopupId) == InfoPopupState.Unseen)
			{
				return base.ShowCallout();
			}
			else
			{
				return Task.CompletedTask;
			}
		}

		protected override CalloutViewModel CreateCalloutViewModel()
		{
			var result = new WhatsNewCalloutViewModel(
					logger,
					PopupId,
					loginDataProvider)
			{
				Title = Title,
				Text = Text,
				HelpUrl = HelpUrl
			};

			return result;
		}

		/// <summary>
		/// Fires for every popup closed by the shared service, so the Id check keeps other callouts
		/// from being marked seen. The save is not awaited; its task goes to Forget together with
		/// the logger.
		/// </summary>
		void InfoCalloutService_PopupClosed(object sender, CalloutPopupClosedEventArgs e)
		{
			if (e.IsGraceful)
			{
				if (e.CalloutViewModel?.Id == PopupId)
				{
					infoPopupSettingsService.SavePopupState(
						e.CalloutViewModel.Id, InfoPopupState.Seen)
						.Forget(logger);
				}
			}
		}
	}
}
