using MiraLor.ResourceManagement;

namespace MiraLor.Controls.FileMenuWindow.ViewModels
{
    /// <summary>
    /// Close runs the main window's close-document command (its document closes, the window stays) instead of
    /// showing a page.
    /// </summary>
    public class CloseFileMenuItem : NonSelectableFileMenuItem
    {
        private const string CloseAutomationId = "CloseItem";

        private readonly IFileMenu fileMenu;

        public CloseFileMenuItem(IFileMenu fileMenu, string titleResourceKey = "miFileMenuClose") :
            base("Close", CloseAutomationId, titleResourceKey)
        {
            this.fileMenu = fileMenu;
        }

        protected override void OnActivate()
        {
            fileMenu.RunAppCommand(OfficeCommandsBase.CloseDocument);
        }
    }
}
