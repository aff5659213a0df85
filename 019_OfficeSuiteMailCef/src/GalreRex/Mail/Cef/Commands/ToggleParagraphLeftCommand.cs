/*
 * Editor command whose Execute calls ToggleParagraphLeft on AssociatedHtmlEditor; CanExecute
 * ignores its parameter and returns true, and the toggle state is read from
 * CommandsState.ParagraphLeft rather than asked of the editor.
 */
using GalreRex.Mail.Common.Core.Engines;
using GalreRex.Mail.Cef.Constants;
using GalreRex.Mail.Cef.Utils;
using GalreRex.Organizer.Storage.Messages;

namespace GalreRex.Mail.Cef.Commands
{
    public class ToggleParagraphLeftCommand : ToggleCommandBase
    {
        public ToggleParagraphLeftCommand(HtmlEditor htmlEditor) : base(htmlEditor) { }

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            AssociatedHtmlEditor.ToggleParagraphLeft();
        }

        protected override bool GetToggleState()
        {
            return CommandsState.ParagraphLeft;
        }
    }
}
