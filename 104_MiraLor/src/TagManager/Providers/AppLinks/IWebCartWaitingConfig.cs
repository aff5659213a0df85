/*
 * Contract giving how many minutes to wait for the web cart.
 */
namespace MiraLor.TagManager.Providers.AppLinks;

public interface IWebCartWaitingConfig
{
    int WebCartTimeoutInMinutes { get; }
}
