/*
 * File-menu entry that hosts the settings page and builds its settings view model lazily from an
 * injected factory the first time the entry is previewed or activated. PreviewActivate and
 * OnActivate both go through EnsureSettingsViewModel, so whichever runs first creates the instance
 * and later calls reuse it. Activation also records a page view with the analytics tracker before
 * it forwards to the view model's own OnActivate.
 */
using System;
using CommunityToolkit.Mvvm.DependencyInjection;
using MiraLor.Controls.FileMenuWindow.Settings.ViewModels;
using MiraLor.Controls.FileMenuWindow.ViewModels;
using MiraLor.Utils.Analytics;

namespace MiraLor.Controls.FileMenuWindow.Settings.ViewModels;

public class FileMenuSettingsItem : FileMenuItem
{
    private const string SettingsAutomationId = "SettingsItem";
    
    /// <summary>
    /// Invoked only while SettingsViewModel is still null, so a factory that returns an object runs
    /// once per item.
    /// </summary>
    private readonly Func<FileMenuSettingsViewModelBase> fileMenuSettingsViewModelFactory;
    private readonly INavigationAnalyticsTracker navigationAnalyticsTracker;

    private FileMenuSettingsViewModelBase settingsViewModel;

    public FileMenuSettingsItem(
        Func<FileMenuSettingsViewModelBase> fileMenuSettingsViewModelFactory,
        INavigationAnalyticsTracker navigationAnalyticsTracker,
        string automationId = SettingsAutomationId,
        string titleResourceKey = "miStartFileMenuSettings")
        : base("Settings", automationId, titleResourceKey)
    {
        this.fileMenuSettingsViewModelFactory = fileMenuSettingsViewModelFactory;
        this.navigationAnalyticsTracker = navigationAnalyticsTracker;
    }

    public FileMenuSettingsViewModelBase SettingsViewModel
    {
        get => settingsViewModel;
        // The private setter still raises change notification, so a view bound to
        // SettingsViewModel picks up the lazily created instance.
        private set => SetProperty(ref settingsViewModel, value);
    }

    protected override void OnActivate()
    {
        base.OnActivate();

        navigationAnalyticsTracker.SetPageViewTab("FileMenu", "Settings", "Settings");

        EnsureSettingsViewModel();
        SettingsViewModel.OnActivate();
    }

    public override void PreviewActivate(IFileMenuItemParameters parameters)
    {
        EnsureSettingsViewModel();
        SettingsViewModel.PreviewActivate(parameters);
    }

    private void EnsureSettingsViewModel()
    {
        if (SettingsViewModel == null)
        {
            SettingsViewModel = fileMenuSettingsViewModelFactory.Invoke();
        }
    }
}
