/*
 * Adapts the restrictions-info banner helper to this app's main window: expanding signatures shows
 * the digital signatures side bar in its panel.
 */
using PDFCommon.BanderolsHelpers;
using PDF.Controls;
using PDFCommon;
using MiraLor;

namespace PDFEditorApp.BanderolsHelpers
{
    internal class PDFExtraRestrictionsInfoBanderolHelper : RestrictionsInfoBanderolHelper
    {
        public PDFExtraRestrictionsInfoBanderolHelper(PagedDocument document) : base(document)
        {
        }

        protected override void ExpandSignaturesView()
        {
            // The cast throws InvalidCastException if the main window is not a PDFEditorWindow.
            var window = (PDFEditorWindow)PDFApplication.MainWindow;

            SideBarBase digitalSignaturesSideBar = window.DigitalSignaturesSideBar;
            window.ShowSideBarInCorrespondingPanel(digitalSignaturesSideBar);
        }

        protected override bool CanExecuteCommand()
        {
            return !this.document.IsSigned || true;
        }
    }

}
