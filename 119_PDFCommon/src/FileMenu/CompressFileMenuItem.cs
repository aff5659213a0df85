/*
 * A non-selectable file menu entry that is offered only when the main window's view model enables
 * compression, and that runs the PDF Compress command through the file menu.
 */
using MiraLor;
using MiraLor.Controls;
using MiraLor.Controls.FileMenuWindow;
using MiraLor.Controls.FileMenuWindow.ViewModels;
using PDFCommon.ViewModels;

namespace PDFCommon.FileMenu
{
    public class CompressFileMenuItem : NonSelectableFileMenuItem
    { 
        private const string CompressAutomationId = "menuFileCompress";
        private const string CompressTitleResourceKey = "CompressDialogTitle";
        private readonly IFileMenu fileMenu;
        public CompressFileMenuItem(IFileMenu fileMenu) 
            : base("Compress", CompressAutomationId, CompressTitleResourceKey)
        {
            this.fileMenu = fileMenu;
        }

        /// <summary>
        /// This is false when the main window's DataContext is not a PdfWindowViewModel, and ==
        /// true also turns a null result from ?. into false.
        /// </summary>
        public override bool IsAllowed => (EldaNix.CurrentMSApp.MainWindow.DataContext as PdfWindowViewModel)?
            .IsEnabledCompress == true;

        protected override void OnActivate()
        {
            fileMenu.RunAppCommand(PDFCommands.Compress);
        }
    }

    public partial class PdfFileMenuItemId
    {
        public const string Compress = "Compress";
    }
}
