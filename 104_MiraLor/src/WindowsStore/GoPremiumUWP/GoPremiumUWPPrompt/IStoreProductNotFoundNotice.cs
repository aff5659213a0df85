using System.Threading.Tasks;

namespace MiraLor.WindowsStore.GoPremiumUWP.GoPremiumUWPPrompt;

/// <summary>
/// Tells the user that the store could not find the product to buy.
/// </summary>
public interface IStoreProductNotFoundNotice
{
    Task ShowAsync();
}
