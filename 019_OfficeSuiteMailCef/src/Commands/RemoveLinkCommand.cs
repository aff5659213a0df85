/*
 * Removes the selected link. It is enabled only when the editor reports exactly one selected link,
 * and this class never raises CanExecuteChanged itself.
 */
namespace OfficeSuite.Mail.Cef.Commands
{
    public class RemoveLinkCommand : CommandBase
    {
        private readonly HtmlEditor htmlEditor;

        public RemoveLinkCommand(HtmlEditor htmlEditor)
            : base(htmlEditor)
        {
            this.htmlEditor = htmlEditor;
        }

        public override bool CanExecute(object parameter)
        {
            bool canExecute = htmlEditor.SelectedLinksCount == 1;
            return canExecute;
        }

        public override void Execute(object parameter)
        {
            htmlEditor.ExecuteRemoveLink();
        }
    }
}
