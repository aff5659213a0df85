/*
 * View model behind the loyalty promotion dialog. It reads its configuration once, when it is
 * constructed. Opening the dialog stores the current UTC time in shared settings as the last
 * display time. The view binds to the discount text and to a fixed list of four strings, and the
 * link command opens the configured promotion URL.
 */
#nullable enable

using System.Collections.Generic;
using System.Windows.Input;

using Prism.Commands;

using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Framework.Wpf.DialogService;

using MiraLor.TagManager.Providers.LoyaltyPromo;
using MiraLor.Utils;
using MiraLor.Settings;

using OfficeSuite.TagManager.LoyaltyPromo;
using OfficeSuite.Settings;


namespace MiraLor.Controls.Dialogs.GalleTraPromo
{
	public class LoyaltyPromoDialogViewModel : DialogAware
	{
		private readonly LoyaltyPromoConfiguration config;
		private readonly IUriOpener uriOpener;
		private readonly ISharedSettingsRepository settingsRepository;
		private readonly IDateTimeProvider dateTimeProvider;

		public LoyaltyPromoDialogViewModel(ILoyaltyPromoConfigProvider configProvider, IUriOpener uriOpener, ISharedSettingsRepository settingsRepository, IDateTimeProvider dateTimeProvider)
		{
			config = configProvider.GetLoyaltyPromoConfig();
			this.uriOpener = uriOpener;
			this.settingsRepository = settingsRepository;
			this.dateTimeProvider = dateTimeProvider;
		}

		public override void OnDialogOpened(IDialogParameters parameters)
		{
			// A plain write is enough because the new value does not depend on the stored one, and
			// the time comes from the injected provider rather than the system clock.
			settingsRepository.Write((ILoyaltyPromoSettings settings) =>
			{
				settings.DialogLastDisplayed = dateTimeProvider.UtcNow;
			});
		}

		public string DiscountPercentage => config.DiscountPercentage;

		public IEnumerable<string> Features => [
			"GalleTraPromoText1",
			"GalleTraPromoText2",
			"GalleTraPromoText3",
			"GalleTraPromoText4",
		];

		public ICommand OpenLinkCommand => new DelegateCommand(() => uriOpener.OpenSafe(config.PromoUrl));
	}
}
