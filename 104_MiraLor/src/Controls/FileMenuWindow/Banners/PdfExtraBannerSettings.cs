/*
 * Wraps the banner-closed timestamp kept in the injected application settings repository. Each get
 * reads IBannerSettings afresh, so the property holds no copy of its own.
 */
using System;
using MiraLor.Settings;
using OfficeSuite.Settings;

namespace MiraLor.Controls.FileMenuWindow.Banners;

public class PdfExtraBannerSettings
{
	private readonly IApplicationSettingsRepository applicationSettingsRepository;

	public DateTime BannerClosedDateTime
	{
		get
		{
			return applicationSettingsRepository.Read<IBannerSettings>().BannerClosedDateTime;
		}
		set
		{
			// Write takes a callback instead of a value; this one sets only BannerClosedDateTime.
			applicationSettingsRepository.Write(delegate(IBannerSettings settings)
			{
				settings.BannerClosedDateTime = value;
			});
		}
	}

	public PdfExtraBannerSettings(IApplicationSettingsRepository applicationSettingsRepository)
	{
		this.applicationSettingsRepository = applicationSettingsRepository;
	}
}
