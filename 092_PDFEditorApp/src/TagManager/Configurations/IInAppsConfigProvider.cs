using MiraLor.TagManager.Providers;

namespace PDFEditorApp.TagManager.Configurations
{
    /// <summary>
    /// The desktop edition's product ids; Changed tells that they may differ now.
    /// </summary>
    public interface IInAppsConfigProvider : IChangeable
    {
        InAppsConfiguration GetInAppsConfig();
    }
}
