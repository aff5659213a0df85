/*
 * A help entry for the file menu, a drop-down item whose image and drop-down content are
 * application resources found by key.
 */
using MiraLor.Controls.FileMenuWindow.ViewModels;
using System.Windows;

namespace PDFEditorApp.FileMenu
{
    public class HelpFileMenuItem : DropDownFileMenuItem
    {
        private const string ContactSupportAutomationId = "menuFileContactSupport";
        private const string HelpTitleResourceKey = "miStartFileMenuHelp";

        public HelpFileMenuItem() : this(ContactSupportAutomationId, HelpTitleResourceKey) { }

        public HelpFileMenuItem(string automationId, string titleResourceKey) : base("ContactSupport", automationId, titleResourceKey) { }

        public override string ImageResourceKey => "HelpWhite";

        /// <summary>
        /// Resolved on each read; FindResource throws if the key is absent, and the resource must
        /// be a FrameworkElement for the cast to succeed.
        /// </summary>
        public override FrameworkElement DropDownContent => (FrameworkElement)Application.Current.FindResource("HelpDropDownContent");
    }
}
