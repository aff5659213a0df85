/*
 * Represents the plain folder-browse entry among the open-dialog options. It derives straight from
 * OptionViewModel, so it has no directory lookup or install check, only an automation id and
 * visitor dispatch.
 */
using MiraLor.Controls.FileMenuWindow.Open.ViewModels.OptionsViewModels;
using MiraLor.ViewModels;

namespace MiraLor.Controls.FileMenuWindow.Common.ViewModels
{
    public class DirectoryBrowseOptionViewModel : OptionViewModel, IOpenDialogBox
    {
        public DirectoryBrowseOptionViewModel(string text, string imageSource)
            : base(text, imageSource)
        {
        }

        public override string AutomationId
        {
            get { return "BrowseOptionItem"; }
        }

        public override void Accept(OptionVisitorViewModel visitor)
        {
            visitor.Visit(this);
        }
    }
}
