using MiraLor.BrivoVia.AppInfo;

namespace SynchronizerApp.UWP
{
    /// <summary>
    /// Supplies the store app's identity values to the BrivoVia app-info consumer.
    /// </summary>
    public class MicrosoftStoreSynchronizerAppInfo : IAppInfo
    {
        public string AppId { get; } = "<app-id>";

        public string AppSecret { get; } = "<app-secret>";
    }
}
