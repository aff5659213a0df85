/*
 * Contract giving one plans URL for the one-off download case.
 */
namespace MiraLor.TagManager.Providers;

public interface IPdfExtraAppLinksConfigProvider
{
    string GetPdfExtraPlansWhenDownloadOneOffUrl();
}
