/*
 * Drives a trial-expiration banderol: at construction and again on each main-window activation it
 * recomputes the days left until the stored expiration time, asks the partner monetization
 * configuration for a severity and a discount, and formats a localized title from them. The title
 * text is chosen by switching on Severity, so Severity has to be assigned before the title is
 * built. The upgrade command forwards to the upgrader's premium command. OnClosed detaches the
 * activation handler that the constructor attached.
 */
using System.Windows.Input;
using OfficeSuite.TagManager.PartnerMonetization;
using MiraLor.ApplicationLifetime;
using MiraLor.Banderols.Severity;
using MiraLor.Banderols.UI;
using MiraLor.Controls.Dialogs.Trial;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.BrivoVia.Upgrade.Partners;
using MiraLor.TagManager.Providers.PartnerMonetization;

namespace MiraLor.Banderols.UI.StandaloneTrialBanderols
{
	internal class StandaloneTrialBanderolViewModel : SeverityBanderolViewModel
	{
		private readonly long expirationTime;
		private readonly IMainWindowActivity mainWindowActivity;
		private readonly IUpgrader upgrader;
		private readonly IPartnerMonetizationConfigProvider partnerMonetizationConfigProvider;
		
		private DateTimeCalculator timeCalculator;
		private PartnerRemainingDaysHelper remainingDaysHelper;

		public StandaloneTrialBanderolViewModel(long expirationTime, IMainWindowActivity mainWindowActivity, IUpgrader upgrader, 
			IPartnerMonetizationConfigProvider partnerMonetizationConfigProvider)
		{
			this.expirationTime = expirationTime;
			this.mainWindowActivity = mainWindowActivity;
			this.upgrader = upgrader;
			this.partnerMonetizationConfigProvider = partnerMonetizationConfigProvider;
			timeCalculator = new DateTimeCalculatorFactory().Create();
			remainingDaysHelper = new PartnerRemainingDaysHelper();
			UpgradeCommand = new DelegateCommand(Upgrade);
			// Fills Severity and BanderolTitle right away; later refreshes come only from
			// MainWindowActivated.
			InitBanderolData();
			// The handler keeps this view model reachable from mainWindowActivity until OnClosed
			// removes it.
			mainWindowActivity.Activated += MainWindowActivated;
		}

		public ICommand UpgradeCommand { get; }

		public override void OnClosed()
		{
			mainWindowActivity.Activated -= MainWindowActivated;
		}

		private void InitBanderolData()
		{
			PartnerMonetizationWithTrialConfiguration configuration = partnerMonetizationConfigProvider.GetPartnerMonetizationConfiguration();
			// Fractional days are kept here; truncation happens only when the title is formatted.
			double daysUntilExpiration = timeCalculator.TotalDaysUntil(expirationTime);
			// Assigned before GetBanderolTitle below, which switches on this property.
			Severity = remainingDaysHelper.GetSeverity(daysUntilExpiration, configuration);

			ExpirationDiscount expirationDiscount = remainingDaysHelper.GetDiscount(daysUntilExpiration, configuration);
			int discount = expirationDiscount.DiscountPercent;
			BanderolTitle = GetBanderolTitle(daysUntilExpiration, discount);
		}
		
		private void MainWindowActivated(object sender, System.EventArgs e)
		{
			// Recalculate data on main window activation to always have correct information.
			InitBanderolData();
		}

		private string GetBanderolTitle(double daysUntilExpiration, int discount)
		{
			// The cast truncates toward zero, so 2.9 days is shown as 2 and -0.5 becomes 0.
			int integerDaysUntilExpiration = (int)daysUntilExpiration;
			string title;
			switch (Severity)
			{
				case BanderolSeverity.Normal:
					title = string.Format(QuareFen.Localization.Resources.SharedStrings.StandaloneTrialNormalSeverityBanderolMessage, integerDaysUntilExpiration, discount);
					break;
				case BanderolSeverity.High:
					title = GetHighSeverityTitle(daysUntilExpiration, discount);
					break;
				// Every severity other than Normal and High uses this message, which takes no
				// discount argument.
				default:
					title = string.Format(QuareFen.Localization.Resources.SharedStrings.StandaloneTrialLowSeverityBanderolMessage, integerDaysUntilExpiration);
					break;
			}

			return title;
		}

		private void Upgrade(object obj)
		{
			// The command parameter is ignored; null is passed on to the upgrader's command.
			upgrader.GoPremiumCommand.Execute(null);
		}

		private string GetHighSeverityTitle(double daysUntilExpiration, int discount)
		{
			string title;
			int integerDaysUntilExpiration = (int)daysUntilExpiration;
			// Worked cases: 3.2 gives 3 days with the discount, 1.7 gives the one-day message, 0.4
			// gives expires-today, and 0 or -1.5 give the expired message.
			if (integerDaysUntilExpiration > 1)
			{
				title = string.Format(QuareFen.Localization.Resources.SharedStrings.StandaloneTrialHeighSeverityBanderolMessage, integerDaysUntilExpiration, discount);
			}
			else if (integerDaysUntilExpiration == 1)
			{
				title = string.Format(QuareFen.Localization.Resources.SharedStrings.StandaloneTrial1DayLeftBanderolMessage, discount);
			}
			else if (integerDaysUntilExpiration == 0 && daysUntilExpiration != 0)
			{
				title = string.Format(QuareFen.Localization.Resources.SharedStrings.StandaloneTrialExpiresTodayBanderolMessage, discount);
			}
			else
			{
				// The expired message is formatted with no arguments and carries no discount.
				title = string.Format(QuareFen.Localization.Resources.SharedStrings.StandaloneTrialExpiredBanderolMessage);
			}

			return title;
		}
	}
}
