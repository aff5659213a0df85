using MiraLor.Controls.FileMenuWindow.Common.ViewModels;
using OfficeSuite.DependencyInjection;

namespace MiraLor;

/// <summary>
/// The WPF dialogs that a desktop program registers beside RegisterCommonDependencies.
/// </summary>
public static class WpfDialogRegistrationExtensions
{
    /// <summary>
    /// The program's dialogs are shown by CommonDialogService and the issue-report dialog service, which
    /// RegisterCommonDependencies registers; of the dialog framework (AddDialogFramework) no screen resolves
    /// anything, so nothing more is added.
    /// </summary>
    public static IServiceCollection RegisterWpfDialogFramework(this IServiceCollection services)
    {
        return services;
    }

    /// <summary>
    /// The drive setup tip: with no ITelreZoSetupTipOffer registered, CommonDialogService shows its own
    /// SetupTelreZoTipOfTheDayDialog over this view model.
    /// </summary>
    public static IServiceCollection RegisterTelreZoSetupTip(this IServiceCollection services)
    {
        return services.AddTransient<SetupTelreZoTipOfTheDayViewModel>();
    }
}
