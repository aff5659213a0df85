/*
 * A cut command that is enabled only while the latest editor state reports a selection.
 */
using System.Windows;
using System.Windows.Threading;
using QuareFen;

namespace OfficeSuite.Mail.Cef.Commands
{
    public class CutCommand : CommandBase
    {
        private bool canCut;
        public CutCommand(HtmlEditor htmlEditor)
            : base(htmlEditor)
        {
        }

        protected override void OnUpdateCommandsState()
        {
            // CanExecuteChanged is raised only when the cached flag flips, for example from false
            // to true. Repeated updates with the same selection state cause no requery.
            if (canCut != CommandsState.HasSelection)
            {
                canCut = CommandsState.HasSelection;
                RaiseCanExecuteChanged();
            }
        }

        public override bool CanExecute(object parameter)
        {
            return canCut;
        }

        public override void Execute(object parameter)
        {
            AssociatedHtmlEditor.ExecuteCut();
        }
    }
}
