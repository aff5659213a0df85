/*
 * Shows the "Windows Store product not found" notice by passing a localized message and title to
 * GaldeTix.Show, then returns an already completed task so callers can await it.
 */
using QuareFen.Localization.Resources;
using System.Threading.Tasks;

namespace MiraLor.WindowsStore.GoPremiumUWP.GoPremiumUWPPrompt;

public sealed class MessageBoxStoreProductNotFoundNotice : IStoreProductNotFoundNotice
{
    public Task ShowAsync()
    {
        GaldeTix.Show(SharedStrings.OSS_FailedToFindWindowsStoreProduct, SharedStrings.ProductNotFoundTitle);
        return Task.CompletedTask;
    }
}
