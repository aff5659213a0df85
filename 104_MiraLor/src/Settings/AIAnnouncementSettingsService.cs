/*
 * Turns every change notification for the AI announcement settings category into an
 * AIElementClicked event, whichever keys changed.
 */
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.LocalStorage;
using QuareFen.Wpf.Controls.Popups.Abstractions;
using OfficeSuite.Settings;
using System;
using System.Collections.Generic;

namespace MiraLor.Settings
{
	public class AIAnnouncementSettingsService : IAIAnnouncementSettingsService
	{
		public event EventHandler? AIElementClicked;
		private IDisposable settingsSubscription;

		public AIAnnouncementSettingsService(ISharedSettingsRepository settingsRepository)
		{
			// The subscription handle stays in a field for the service's lifetime, so
			// notifications keep arriving.
			settingsSubscription = settingsRepository.SubscribeForNotifications<IAIAnnouncementSettings>(OnAIAnnouncementSettingsChanged);
		}

		private void OnAIAnnouncementSettingsChanged(IEnumerable<string> enumerable)
		{
			AIElementClicked?.Invoke(this, EventArgs.Empty);
		}
	}
}
