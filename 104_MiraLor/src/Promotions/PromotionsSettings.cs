/*
 * Stores the last promotion download time in the shared settings repository, which is looked up
 * through the service locator on each access rather than held. The getter has no error handling.
 * The setter logs a failed write without rethrowing and still returns a completed task.
 */
using System;
using System.Threading.Tasks;
using QuareFen.Logging;
using MiraLor.Settings;
using OfficeSuite.Settings;

namespace MiraLor.Promotions;

public class PromotionsSettings
{
	public static DateTime LastPromotionDownloadTime => GetSharedSettingsRepository().Read<IPromotionsSettings>().LastPromotionDownloadTime;

	public static Task SetLastPromotionDownloadTime(DateTime lastDownloadTime)
	{
		try
		{
			GetSharedSettingsRepository().Write(delegate(IPromotionsSettings settings)
			{
				settings.LastPromotionDownloadTime = lastDownloadTime;
			});
		}
		catch (Exception e)
		{
			Log.WriteError(nameof(IPromotionsSettings), $"Failed to write settings with Exception: {e}");
		}
		return Task.CompletedTask;
	}

	private static ISharedSettingsRepository GetSharedSettingsRepository()
	{
		return global::CommonServiceLocator.ServiceLocator.Current.GetInstance<ISharedSettingsRepository>();
	}
}
