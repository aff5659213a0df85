/*
 * General preferences page that mirrors two notification settings from GeneralOfficeSettings as
 * bindable bools. When the download-notifications option is enabled at construction, it loads both
 * values and subscribes to setting changes through the shared settings repository, so edits made
 * elsewhere update the page. Setting either property writes the new value to GeneralOfficeSettings
 * and raises change notification. The change callback assigns a property only when the stored
 * value differs, so a change it receives is not written back a second time. Dispose ends the
 * subscription.
 */
using CommonServiceLocator;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using QuareFen.Localization.Resources;
using MiraLor.Controls.FileMenuWindow.Settings.ViewModels;
using MiraLor.Settings;
using OfficeSuite.Settings;
using System;
using System.Linq;
using System.Threading;
using System.Collections.Generic;

namespace MiraLor.Controls.FileMenuWindow.Settings.ViewModels;

public class OfficeSuitePreferencesViewModel : SelectableItemViewModel, IDisposable
{
    private bool receiveNotificationForDownloadedFiles;
    private bool receiveRemindersAboutUnfinishedFiles;
    private bool enableReceiveDownloadNotifications;
    private bool disposedValue;
    private IDisposable notificationSubscription;

    public OfficeSuitePreferencesViewModel(bool enableReceiveDownloadNotificationsOption)
        : base(
            SharedStrings.FileMenuSettings_GeneralPreferences,
            "Settings",
            automationId: "GeneralPreferencesItem")
    {
        EnableReceiveDownloadNotifications = enableReceiveDownloadNotificationsOption;

        // When the option is off, both bools stay false and no subscription is made, so Dispose
        // has nothing to release.
        if (EnableReceiveDownloadNotifications)
        {
            ReceiveNotificationForDownloadedFiles = GeneralOfficeSettings.ReceiveNotificationForDownloadedFiles;
            ReceiveRemindersAboutUnfinishedFiles = GeneralOfficeSettings.ReceiveRemindersAboutUnfinishedFiles;

            var settingsRepository = ServiceLocator.Current.GetInstance<ISharedSettingsRepository>();
            // The subscription token is kept in notificationSubscription so that Dispose can end
            // it.
            notificationSubscription = settingsRepository.SubscribeForNotifications<IGeneralOfficeSettings>(
                GeneralOfficeSettings_PropertiesChanged, SynchronizationContext.Current);
        }
    }

    /// <summary>
    /// Set only in an object initializer; FileMenuSettingsViewModelBase fills it from
    /// CreateProductPreferencesSection.
    /// </summary>
    public object ProductPreferencesSection { get; init; }

    public bool EnableReceiveDownloadNotifications
    {
        get => enableReceiveDownloadNotifications;
        set
        {
            // Raises no change notification; the constructor sets it before anything reads it.
            enableReceiveDownloadNotifications = value;
        }
    }
    
    public bool ReceiveNotificationForDownloadedFiles
    {
        get => receiveNotificationForDownloadedFiles;
        set
        {
            // Equal values are ignored, so assigning the current value neither writes the setting
            // nor raises a notification.
            if (value != receiveNotificationForDownloadedFiles)
            {
                receiveNotificationForDownloadedFiles = value;
                GeneralOfficeSettings.SetReceiveNotificationForDownloadedFiles(receiveNotificationForDownloadedFiles);
                RaisePropertyChanged(nameof(ReceiveNotificationForDownloadedFiles));
            }
        }
    }

    public bool ReceiveRemindersAboutUnfinishedFiles
    {
        get => receiveRemindersAboutUnfinishedFiles;
        set
        {
            if (value != receiveRemindersAboutUnfinishedFiles)
            {
                receiveRemindersAboutUnfinishedFiles = value;
                GeneralOfficeSettings.SetReceiveRemindersAboutUnfinishedFiles(receiveRemindersAboutUnfinishedFiles);
                RaisePropertyChanged(nameof(ReceiveRemindersAboutUnfinishedFiles));
            }
        }
    }

    private void GeneralOfficeSettings_PropertiesChanged(IEnumerable<string> propertyNames)
    {
        // Each setting is copied only when its name is in the changed list and the values differ;
        // for example, a change that reports only ReceiveRemindersAboutUnfinishedFiles leaves the
        // downloaded-files flag untouched.
        if (propertyNames.Any(p => p == nameof(GeneralOfficeSettings.ReceiveNotificationForDownloadedFiles)) &&
            ReceiveNotificationForDownloadedFiles != GeneralOfficeSettings.ReceiveNotificationForDownloadedFiles)
        {
            ReceiveNotificationForDownloadedFiles = GeneralOfficeSettings.ReceiveNotificationForDownloadedFiles;
        }
        if (propertyNames.Any(p => p == nameof(GeneralOfficeSettings.ReceiveRemindersAboutUnfinishedFiles)) &&
            ReceiveRemindersAboutUnfinishedFiles != GeneralOfficeSettings.ReceiveRemindersAboutUnfinishedFiles)
        {
            ReceiveRemindersAboutUnfinishedFiles = GeneralOfficeSettings.ReceiveRemindersAboutUnfinishedFiles;
        }
    }

    #region IDisposable
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!disposedValue)
        {
            if (disposing)
            {
                // Null-conditional because no subscription exists when the download-notifications
                // option was off.
                notificationSubscription?.Dispose();
            }

            disposedValue = true;
        }
    }

    #endregion IDisposable
}
