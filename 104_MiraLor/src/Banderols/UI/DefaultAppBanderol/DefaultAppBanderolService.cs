/*
 * Decides whether to show the default-app banderol when a file is opened, based on the file's
 * extension and the persisted file-association settings. It also counts how often the banderol has
 * been shown. If the app is already the default for the extension, a stored suppression flag is
 * cleared and nothing is shown, and a suppressed prompt also shows nothing. Otherwise a view model
 * is added to the banderols panel and the shown count is raised up to a cap. That count decides
 * when the do-not-show-again option appears.
 */
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.Monetization.Premium;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using OfficeSuite.Settings;
using System.IO;

namespace MiraLor.Banderols.UI.DefaultAppBanderol;

public class DefaultAppBanderolService
{
	private const int DoNotShowAgainMinShownCount = 3;

	private readonly IApplicationSettingsRepository applicationSettingsRepository;
	private readonly IFileAssociationChecker fileAssociationChecker;
	private readonly IBanderolsViewModel banderolsViewModel;
	private readonly IGA4Analytics gA4Analytics;
	private readonly IPremiumState premiumState;

	public DefaultAppBanderolService(
		IApplicationSettingsRepository applicationSettingsRepository,
		IFileAssociationChecker fileAssociationChecker,
		IBanderolsViewModel banderolsViewModel,
		IGA4Analytics gA4Analytics,
		IPremiumState premiumState)
	{
		this.applicationSettingsRepository = applicationSettingsRepository;
		this.fileAssociationChecker = fileAssociationChecker;
		this.banderolsViewModel = banderolsViewModel;
		this.gA4Analytics = gA4Analytics;
		this.premiumState = premiumState;
	}

	public bool TryShowDefaultAppBanderolForFile(string filePath, string banderolMessage)
	{
		string extension = Path.GetExtension(filePath);
		var fileAssociationSettings = ((ISettingsRepository)applicationSettingsRepository).Read<IFileAssociationSettings>();
		bool suppressPrompt = fileAssociationSettings.SuppressFileAssociationsPrompt;

		// If the app is already the default for this file extension, just clear the prompt setting
		if (fileAssociationChecker.IsDefaultProgram(extension))
		{
			// Clearing the flag lets the prompt return if the app later stops being the default
			// for this extension.
			if (suppressPrompt)
			{
				((ISettingsRepository)applicationSettingsRepository).Write<IFileAssociationSettings>(settings =>
				{
					settings.SuppressFileAssociationsPrompt = false;
				});
			}
			return false;
		}

		// User clicked "Do not show again" before
		if (suppressPrompt)
		{
			return false;
		}

		int defaultAppBanderolShownCount = fileAssociationSettings.DefaultAppBanderolShownCount;
		// The count is raised after each showing, so the first three showings see counts 0, 1 and
		// 2 and get false. From the fourth showing on, the count stays at 3 and this gives true.
		bool shouldShowDoNotShowAgainButton = defaultAppBanderolShownCount >= DoNotShowAgainMinShownCount;

		var banderolViewModel = new DefaultAppBanderolViewModel(
			banderolMessage,
			extension,
			"FileOpen",
			shouldShowDoNotShowAgainButton,
			banderolsViewModel,
			applicationSettingsRepository,
			gA4Analytics,
			premiumState);

		// If the panel does not accept the banderol, the count stays the same and the caller gets
		// false.
		bool wasBanderolAdded = banderolsViewModel.AddBanderol(banderolViewModel);
		if (!wasBanderolAdded)
		{
			return false;
		}

		// Banderol was shown - increment the shown count
		if (defaultAppBanderolShownCount < DoNotShowAgainMinShownCount)
		{
			((ISettingsRepository)applicationSettingsRepository).ReadWriteAtomic<IFileAssociationSettings>(settings =>
			{
				// The count is checked again inside the atomic read-write because the value read
				// earlier may be out of date, and this keeps the stored count from going past 3.
				if (settings.DefaultAppBanderolShownCount < DoNotShowAgainMinShownCount)
				{
					settings.DefaultAppBanderolShownCount++;
				}
			});
		}

		return true;
	}
}
